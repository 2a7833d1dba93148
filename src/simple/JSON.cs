/*
 * Decodes JSON text by recursive descent over one string and one index passed by ref. Each parse
 * method starts on the first character of its value and leaves the index just past it. Any error
 * is caught in JsonDecode and turns into null, whether a FormatException or an index running past
 * the end of unfinished text. Text left over after the first value also gives null.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using simpleWWW;

namespace simple
{
	public class JSON
	{
		// Objects give an sHashtable, arrays an ArrayList, numbers a double; text that is not JSON gives null.
		public static object JsonDecode(string json)
		{
			if (json == null) 
			{
				return null;
			}
			try
			{
				int index = 0;
				object value = parseValue(json, ref index);
				skipSpace(json, ref index);
				// With "{} {}", the first object ends at index 2 and skipSpace stops at 3, short
				// of the length 5, so the result is null.
				return index == json.Length ? value : null;
			}
			catch (Exception)
			{
				return null;
			}
		}
		
		private static object parseValue(string json, ref int index)
		{
			skipSpace(json, ref index);
			// On empty or all-space input this index is past the end and throws, which JsonDecode
			// reports as null.
			char c = json[index];
			if (c == '{') 
			{
				return parseObject(json, ref index);
			}
			if (c == '[') 
			{
				return parseArray(json, ref index);
			}
			if (c == '"') 
			{
				return parseString(json, ref index);
			}
			if (c == '-' || char.IsDigit(c)) 
			{
				return parseNumber(json, ref index);
			}
			if (match(json, ref index, "true")) 
			{
				return true;
			}
			if (match(json, ref index, "false")) 
			{
				return false;
			}
			if (match(json, ref index, "null")) 
			{
				return null;
			}
			throw new FormatException("Unexpected character: " + c);
		}
		
		private static sHashtable parseObject(string json, ref int index)
		{
			sHashtable table = new sHashtable();
			index++;
			skipSpace(json, ref index);
			if (json[index] == '}') 
			{
				index++;
				return table;
			}
			while (true)
			{
				skipSpace(json, ref index);
				if (json[index] != '"') 
				{
					throw new FormatException("Expected a key");
				}
				string key = parseString(json, ref index);
				skipSpace(json, ref index);
				expect(json, ref index, ':');
				table[key] = parseValue(json, ref index);
				skipSpace(json, ref index);
				if (json[index] == '}') 
				{
					index++;
					return table;
				}
				// A trailing comma fails on the next pass: for {"a": 1,} the loop finds '}' where
				// a key's opening quote must be.
				expect(json, ref index, ',');
			}
		}
		
		private static ArrayList parseArray(string json, ref int index)
		{
			ArrayList list = new ArrayList();
			index++;
			skipSpace(json, ref index);
			if (json[index] == ']') 
			{
				index++;
				return list;
			}
			while (true)
			{
				list.Add(parseValue(json, ref index));
				skipSpace(json, ref index);
				if (json[index] == ']') 
				{
					index++;
					return list;
				}
				expect(json, ref index, ',');
			}
		}
		
		private static string parseString(string json, ref int index)
		{
			StringBuilder builder = new StringBuilder();
			index++;
			while (true)
			{
				char c = json[index++];
				if (c == '"') 
				{
					return builder.ToString();
				}
				if (c != '\\') 
				{
					builder.Append(c);
					continue;
				}
				c = json[index++];
				switch (c)
				{
				case 'b':	builder.Append('\b');	break;
				case 'f':	builder.Append('\f');	break;
				case 'n':	builder.Append('\n');	break;
				case 'r':	builder.Append('\r');	break;
				case 't':	builder.Append('\t');	break;
				case 'u':
					builder.Append((char)int.Parse(json.Substring(index, 4), NumberStyles.AllowHexSpecifier));
					index += 4;
					break;
				case '"': case '\\': case '/':
					builder.Append(c);
					break;
				default:
					throw new FormatException("Bad escape: \\" + c);
				}
			}
		}
		
		private static double parseNumber(string json, ref int index)
		{
			int start = index;
			// Only gathers the characters a number may use, and double.Parse then rejects bad runs
			// such as "1-2". Every number, integer or not, comes back as a double, so 1 decodes as
			// 1.0.
			while (index < json.Length && "+-.eE0123456789".IndexOf(json[index]) >= 0) 
			{
				index++;
			}
			// The invariant culture keeps '.' as the decimal point whatever the machine's culture.
			return double.Parse(json.Substring(start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture);
		}
		
		private static bool match(string json, ref int index, string word)
		{
			if (string.CompareOrdinal(json, index, word, 0, word.Length) != 0) 
			{
				return false;
			}
			index += word.Length;
			return true;
		}
		
		private static void expect(string json, ref int index, char c)
		{
			if (json[index++] != c) 
			{
				throw new FormatException("Expected " + c);
			}
		}
		
		private static void skipSpace(string json, ref int index)
		{
			// char.IsWhiteSpace also accepts characters outside JSON's four whitespace characters,
			// such as a non-breaking space.
			while (index < json.Length && char.IsWhiteSpace(json[index])) 
			{
				index++;
			}
		}
	}
}
