// Stand-in for SimpleJSON's JSONLazyCreator: what a missing key or index reads as.
using System.Text;

namespace SimpleJSON
{
	/// <summary>
	/// A missing entry: compares equal to null, reads as "" / 0 / false, and becomes a real entry of its
	/// parent the first time something is stored through it (an indexer set, Add or AsArray).
	/// </summary>
	internal class JSONLazyCreator : JSONNode
	{
		private readonly JSONNode parent;
		private readonly string key;
		private JSONNode created;

		public JSONLazyCreator(JSONNode parent, string key) { this.parent = parent; this.key = key; }

		private JSONNode Create(JSONNode node)
		{
			if ((object)created == null)
			{
				created = node;
				if ((object)parent != null) parent.Add(key, node);
			}
			return created;
		}

		public override JSONNode this[int index]
		{
			get { return (object)created != null ? created[index] : new JSONLazyCreator(this, null); }
			set { Create(new JSONArray())[index] = value; }
		}
		public override JSONNode this[string key]
		{
			get { return (object)created != null ? created[key] : new JSONLazyCreator(this, key); }
			set { Create(new JSONClass())[key] = value; }
		}
		public override void Add(string key, JSONNode item)
		{
			Create(key == null ? (JSONNode)new JSONArray() : new JSONClass()).Add(key, item);
		}
		public override JSONArray AsArray { get { return Create(new JSONArray()) as JSONArray; } }
		internal override bool IsNull { get { return true; } }
		internal override void WriteTo(StringBuilder sb) { sb.Append("null"); }
		public override string ToString() { return ""; }
	}
}
