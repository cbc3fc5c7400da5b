// Stand-in for SimpleJSON's JSONArray: an ordered list of JSON values.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> list = new List<JSONNode>();

		/// <summary>Reading past the end gives an empty node; setting past the end appends.</summary>
		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < list.Count ? list[index] : new JSONLazyCreator(this, null); }
			set
			{
				if (index >= 0 && index < list.Count) list[index] = OrNull(value);
				else list.Add(OrNull(value));
			}
		}
		public override int Count { get { return list.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return list.ToArray(); } }

		/// <summary>Appends the item (an array has no keys, so the key is ignored).</summary>
		public override void Add(string key, JSONNode item) { list.Add(OrNull(item)); }

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0) sb.Append(',');
				list[i].WriteTo(sb);
			}
			sb.Append(']');
		}
	}
}
