// Stand-in for SimpleJSON's JSONNode: the base of every JSON value (object, array, leaf, missing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		/// <summary>An array element or object entry by position; a missing one reads as an empty node.</summary>
		public virtual JSONNode this[int index]
		{
			get { return new JSONLazyCreator(null, null); }
			set { throw new InvalidOperationException("JSON " + GetType().Name + " has no elements to set"); }
		}

		/// <summary>An object entry by key; a missing one reads as an empty node (== null) that a set turns into an entry.</summary>
		public virtual JSONNode this[string key]
		{
			get { return new JSONLazyCreator(null, key); }
			set { throw new InvalidOperationException("JSON " + GetType().Name + " has no keys to set"); }
		}

		/// <summary>The text of a leaf ("" for objects, arrays and missing nodes).</summary>
		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public virtual void Add(string key, JSONNode item) { throw new InvalidOperationException("cannot add to JSON " + GetType().Name); }
		public void Add(JSONNode item) { Add(null, item); }

		public int AsInt
		{
			get
			{
				int i; double d;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
			}
		}
		public float AsFloat { get { return (float)AsDouble; } }
		public double AsDouble
		{
			get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0; }
		}
		public bool AsBool
		{
			get
			{
				bool b; double d;
				if (bool.TryParse(Value, out b)) return b;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d != 0.0;
			}
		}
		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		/// <summary>True for a missing node and a JSON null: both compare equal to null.</summary>
		internal virtual bool IsNull { get { return false; } }
		internal abstract void WriteTo(StringBuilder sb);

		/// <summary>The node as JSON text that JSON.Parse reads back.</summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			WriteTo(sb);
			return sb.ToString();
		}

		internal static JSONNode OrNull(JSONNode node) { return (object)node == null ? JSONData.CreateNull() : node; }

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s); }
		public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }

		public static bool operator ==(JSONNode a, object b)
		{
			if ((object)a != null && a.IsNull && (b == null || (b is JSONNode && ((JSONNode)b).IsNull))) return true;
			if (b is JSONNode && ((JSONNode)b).IsNull && (object)a == null) return true;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}
}
