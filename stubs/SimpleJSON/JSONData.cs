// Stand-in for SimpleJSON's JSONData: a leaf value (string, number, bool or null).
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		private enum Kind { String, Number, Bool, Null }

		private readonly string value;
		private readonly Kind kind;

		private JSONData(string value, Kind kind) { this.value = value; this.kind = kind; }
		public JSONData(string value) : this(value ?? "", Kind.String) { }
		public JSONData(int value) : this(value.ToString(CultureInfo.InvariantCulture), Kind.Number) { }
		public JSONData(float value) : this(value.ToString("R", CultureInfo.InvariantCulture), Kind.Number) { }
		public JSONData(bool value) : this(value ? "true" : "false", Kind.Bool) { }

		internal static JSONData CreateNumber(string literal) { return new JSONData(literal, Kind.Number); }
		internal static JSONData CreateNull() { return new JSONData("", Kind.Null); }

		public override string Value { get { return value; } }
		internal override bool IsNull { get { return kind == Kind.Null; } }

		internal override void WriteTo(StringBuilder sb)
		{
			double d;
			switch (kind)
			{
				case Kind.Null: sb.Append("null"); break;
				case Kind.Bool: sb.Append(value); break;
				case Kind.Number:
					// NaN and infinities have no JSON number form; they are kept as text so AsFloat reads them back.
					if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsNaN(d) && !double.IsInfinity(d)) sb.Append(value);
					else WriteString(sb, value);
					break;
				default: WriteString(sb, value); break;
			}
		}
	}
}
