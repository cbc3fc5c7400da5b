// Stand-in for SimpleJSON's JSON: the parser (JSON.Parse).
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>Parses JSON text; empty text gives null, malformed text throws FormatException.</summary>
		public static JSONNode Parse(string text)
		{
			if (text == null || text.Trim().Length == 0) return null;
			int pos = 0;
			JSONNode node = ParseValue(text, ref pos);
			SkipSpace(text, ref pos);
			if (pos < text.Length) throw Error(text, pos, "unexpected text after the value");
			return node;
		}

		private static FormatException Error(string s, int pos, string what)
		{
			return new FormatException("JSON parse error at " + pos + ": " + what);
		}

		private static void SkipSpace(string s, ref int pos)
		{
			while (pos < s.Length && (s[pos] == ' ' || s[pos] == '\t' || s[pos] == '\n' || s[pos] == '\r' || s[pos] == '\uFEFF')) pos++;
		}

		private static void Expect(string s, ref int pos, char c)
		{
			SkipSpace(s, ref pos);
			if (pos >= s.Length || s[pos] != c) throw Error(s, pos, "'" + c + "' expected");
			pos++;
		}

		private static JSONNode ParseValue(string s, ref int pos)
		{
			SkipSpace(s, ref pos);
			if (pos >= s.Length) throw Error(s, pos, "value expected");
			char c = s[pos];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				pos++;
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
				while (true)
				{
					SkipSpace(s, ref pos);
					if (pos >= s.Length || s[pos] != '"') throw Error(s, pos, "key expected");
					string key = ParseString(s, ref pos);
					Expect(s, ref pos, ':');
					obj[key] = ParseValue(s, ref pos);
					SkipSpace(s, ref pos);
					if (pos < s.Length && s[pos] == ',') { pos++; continue; }
					Expect(s, ref pos, '}');
					return obj;
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				pos++;
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == ']') { pos++; return arr; }
				while (true)
				{
					arr.Add(ParseValue(s, ref pos));
					SkipSpace(s, ref pos);
					if (pos < s.Length && s[pos] == ',') { pos++; continue; }
					Expect(s, ref pos, ']');
					return arr;
				}
			}
			if (c == '"') return new JSONData(ParseString(s, ref pos));
			if (Literal(s, ref pos, "true")) return new JSONData(true);
			if (Literal(s, ref pos, "false")) return new JSONData(false);
			if (Literal(s, ref pos, "null")) return JSONData.CreateNull();
			if (c == '-' || (c >= '0' && c <= '9'))
			{
				int start = pos;
				pos++;
				while (pos < s.Length && ("0123456789.eE+-".IndexOf(s[pos]) >= 0)) pos++;
				string literal = s.Substring(start, pos - start);
				double d;
				if (!double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) throw Error(s, start, "bad number '" + literal + "'");
				return JSONData.CreateNumber(literal);
			}
			throw Error(s, pos, "unexpected character '" + c + "'");
		}

		private static bool Literal(string s, ref int pos, string word)
		{
			if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0) return false;
			pos += word.Length;
			return true;
		}

		private static string ParseString(string s, ref int pos)
		{
			StringBuilder sb = new StringBuilder();
			pos++;
			while (true)
			{
				if (pos >= s.Length) throw Error(s, pos, "unterminated string");
				char c = s[pos++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (pos >= s.Length) throw Error(s, pos, "unterminated escape");
				char e = s[pos++];
				switch (e)
				{
					case '"': case '\\': case '/': sb.Append(e); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						int code;
						if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
							throw Error(s, pos, "bad \\u escape");
						sb.Append((char)code);
						pos += 4;
						break;
					default: throw Error(s, pos - 1, "bad escape '\\" + e + "'");
				}
			}
		}
	}
}
