/*
 * Stands in for SimpleJSON (a small JSON reader: JSONNode.Parse and a node tree read through
 * indexers). A real parser for objects, arrays, strings (all escapes, \uXXXX included), numbers,
 * true, false and null. A missing key or index reads as null (a C# null), and a null node turns
 * into a null string. Leaf values keep their text: Value of 4.5 is "4.5", of "abc" is abc.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		public virtual JSONNode this[string key] { get { return null; } }
		public virtual JSONNode this[int index] { get { return null; } }
		public virtual int Count { get { return 0; } }
		/// <summary>The text of a string, number, true/false or null; empty for arrays and objects.</summary>
		public virtual string Value { get { return ""; } }
		public JSONArray AsArray { get { return this as JSONArray; } }
		public float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
		}
		public int AsInt
		{
			get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (int)v : 0; }
		}
		public virtual IEnumerator<JSONNode> GetEnumerator() { yield break; }

		public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }

		/// <summary>Parses one JSON value (surrounding white space allowed); throws FormatException on
		/// malformed text.</summary>
		public static JSONNode Parse(string aJSON)
		{
			int pos = 0;
			JSONNode result = ParseValue(aJSON, ref pos);
			SkipSpace(aJSON, ref pos);
			if (pos != aJSON.Length)
				throw Error(aJSON, pos);
			return result;
		}

		static Exception Error(string s, int pos)
		{
			return new FormatException("JSON parse error at " + pos + (pos < s.Length ? " ('" + s[pos] + "')" : " (end of text)"));
		}

		static void SkipSpace(string s, ref int pos)
		{
			while (pos < s.Length && (s[pos] == ' ' || s[pos] == '\t' || s[pos] == '\n' || s[pos] == '\r' || s[pos] == '\uFEFF'))
				pos++;
		}

		static void Expect(string s, ref int pos, char c)
		{
			SkipSpace(s, ref pos);
			if (pos >= s.Length || s[pos] != c)
				throw Error(s, pos);
			pos++;
		}

		static JSONNode ParseValue(string s, ref int pos)
		{
			SkipSpace(s, ref pos);
			if (pos >= s.Length)
				throw Error(s, pos);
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
					if (pos >= s.Length || s[pos] != '"')
						throw Error(s, pos);
					string key = ParseString(s, ref pos);
					Expect(s, ref pos, ':');
					obj.Add(key, ParseValue(s, ref pos));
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
			if (c == '"')
				return new JSONData(ParseString(s, ref pos));
			foreach (string word in new[] { "true", "false", "null" })
			{
				if (string.CompareOrdinal(s, pos, word, 0, word.Length) == 0)
				{
					pos += word.Length;
					return new JSONData(word);
				}
			}
			int start = pos;
			if (pos < s.Length && s[pos] == '-') pos++;
			int digits = Digits(s, ref pos);
			if (digits == 0 || (digits > 1 && s[start + (s[start] == '-' ? 1 : 0)] == '0'))
				throw Error(s, start);
			if (pos < s.Length && s[pos] == '.') { pos++; if (Digits(s, ref pos) == 0) throw Error(s, pos); }
			if (pos < s.Length && (s[pos] == 'e' || s[pos] == 'E'))
			{
				pos++;
				if (pos < s.Length && (s[pos] == '+' || s[pos] == '-')) pos++;
				if (Digits(s, ref pos) == 0) throw Error(s, pos);
			}
			return new JSONData(s.Substring(start, pos - start));
		}

		static int Digits(string s, ref int pos)
		{
			int n = 0;
			while (pos < s.Length && s[pos] >= '0' && s[pos] <= '9') { pos++; n++; }
			return n;
		}

		// Reads a string literal starting at its opening quote.
		static string ParseString(string s, ref int pos)
		{
			StringBuilder sb = new StringBuilder();
			pos++;
			while (pos < s.Length)
			{
				char c = s[pos++];
				if (c == '"')
					return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (pos >= s.Length) break;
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
					if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
						throw Error(s, pos);
					sb.Append((char)code);
					pos += 4;
					break;
				default: throw Error(s, pos - 1);
				}
			}
			throw Error(s, pos);
		}
	}

	/// <summary>A string, number, true, false or null.</summary>
	public class JSONData : JSONNode
	{
		readonly string value;
		public JSONData(string value) { this.value = value; }
		public override string Value { get { return value; } }
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> items = new List<JSONNode>();
		public override JSONNode this[int index] { get { return index >= 0 && index < items.Count ? items[index] : null; } }
		public override int Count { get { return items.Count; } }
		public void Add(JSONNode item) { items.Add(item); }
		public override IEnumerator<JSONNode> GetEnumerator() { return items.GetEnumerator(); }
	}

	/// <summary>A JSON object; keys keep their order.</summary>
	public class JSONClass : JSONNode
	{
		readonly List<string> keys = new List<string>();
		readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();
		public override JSONNode this[string key] { get { JSONNode n; return key != null && values.TryGetValue(key, out n) ? n : null; } }
		public override JSONNode this[int index] { get { return index >= 0 && index < keys.Count ? values[keys[index]] : null; } }
		public override int Count { get { return keys.Count; } }
		/// <summary>Sets key to item (a repeated key keeps its first place and takes the last value).</summary>
		public void Add(string key, JSONNode item)
		{
			if (!values.ContainsKey(key)) keys.Add(key);
			values[key] = item;
		}
	}
}
