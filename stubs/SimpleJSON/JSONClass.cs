// Stand-in for SimpleJSON's JSONClass: a JSON object of key → value.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
	public class JSONClass : JSONNode
	{
		private readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

		/// <summary>A missing key reads as an empty node (== null); setting a key adds or replaces it.</summary>
		public override JSONNode this[string key]
		{
			get { JSONNode node; return dict.TryGetValue(key, out node) ? node : new JSONLazyCreator(this, key); }
			set { dict[key] = OrNull(value); }
		}
		/// <summary>The value at a position in insertion order.</summary>
		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < dict.Count ? dict.ElementAt(index).Value : new JSONLazyCreator(null, null); }
		}
		public override int Count { get { return dict.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return dict.Values.ToArray(); } }

		/// <summary>Adds or replaces the entry; a null key gets a fresh unique key.</summary>
		public override void Add(string key, JSONNode item) { dict[key ?? Guid.NewGuid().ToString()] = OrNull(item); }

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { return dict.ToList().GetEnumerator(); }

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> pair in dict)
			{
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, pair.Key);
				sb.Append(':');
				pair.Value.WriteTo(sb);
			}
			sb.Append('}');
		}
	}
}
