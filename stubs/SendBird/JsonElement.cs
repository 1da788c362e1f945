// Stand-in for SendBird.SBJson.JsonElement (SendBird SDK): a parsed JSON value (objects, arrays, strings in single or double quotes, numbers, literals).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SendBird.SBJson
{
	public class JsonElement
	{
		readonly object value;

		JsonElement(object value)
		{
			this.value = value;
		}

		/// <summary>Parses the text; text that is not valid JSON gives an empty object.</summary>
		public static JsonElement Parse(string text)
		{
			try
			{
				int position = 0;
				return new Reader(text).ReadValue(ref position);
			}
			catch (FormatException)
			{
				return new JsonElement(new Dictionary<string, JsonElement>());
			}
		}

		/// <summary>A member's text, or null if this is not an object or has no such string member.</summary>
		internal string GetString(string key)
		{
			JsonElement member = Member(key);
			return member != null ? member.value as string : null;
		}

		/// <summary>A member's number, or 0 if this is not an object or has no such number member.</summary>
		internal long GetLong(string key)
		{
			JsonElement member = Member(key);
			return member != null && member.value is double ? (long)(double)member.value : 0;
		}

		JsonElement Member(string key)
		{
			Dictionary<string, JsonElement> members = value as Dictionary<string, JsonElement>;
			JsonElement member;
			return members != null && members.TryGetValue(key, out member) ? member : null;
		}

		class Reader
		{
			readonly string text;

			public Reader(string text)
			{
				this.text = text ?? string.Empty;
			}

			public JsonElement ReadValue(ref int i)
			{
				SkipSpace(ref i);
				if (i >= text.Length)
					throw new FormatException("Unexpected end of JSON");

				char c = text[i];
				if (c == '{')
				{
					Dictionary<string, JsonElement> members = new Dictionary<string, JsonElement>();
					i++;
					SkipSpace(ref i);
					if (Peek(i) == '}')
					{
						i++;
						return new JsonElement(members);
					}
					while (true)
					{
						SkipSpace(ref i);
						string key = ReadString(ref i);
						SkipSpace(ref i);
						Expect(ref i, ':');
						members[key] = ReadValue(ref i);
						SkipSpace(ref i);
						if (Peek(i) == ',')
						{
							i++;
							continue;
						}
						Expect(ref i, '}');
						return new JsonElement(members);
					}
				}
				if (c == '[')
				{
					List<JsonElement> items = new List<JsonElement>();
					i++;
					SkipSpace(ref i);
					if (Peek(i) == ']')
					{
						i++;
						return new JsonElement(items);
					}
					while (true)
					{
						items.Add(ReadValue(ref i));
						SkipSpace(ref i);
						if (Peek(i) == ',')
						{
							i++;
							continue;
						}
						Expect(ref i, ']');
						return new JsonElement(items);
					}
				}
				if (c == '"' || c == '\'')
					return new JsonElement(ReadString(ref i));
				if (Matches(i, "true"))
				{
					i += 4;
					return new JsonElement(true);
				}
				if (Matches(i, "false"))
				{
					i += 5;
					return new JsonElement(false);
				}
				if (Matches(i, "null"))
				{
					i += 4;
					return new JsonElement(null);
				}

				int start = i;
				while (i < text.Length && "+-0123456789.eE".IndexOf(text[i]) >= 0)
					i++;
				double number;
				if (!double.TryParse(text.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					throw new FormatException("Unexpected character in JSON at " + start);
				return new JsonElement(number);
			}

			string ReadString(ref int i)
			{
				char quote = Peek(i);
				if (quote != '"' && quote != '\'')
					throw new FormatException("Expected a string in JSON at " + i);
				i++;
				StringBuilder sb = new StringBuilder();
				while (i < text.Length && text[i] != quote)
				{
					char c = text[i++];
					if (c != '\\')
					{
						sb.Append(c);
						continue;
					}
					if (i >= text.Length)
						break;
					char escaped = text[i++];
					switch (escaped)
					{
						case 'n': sb.Append('\n'); break;
						case 't': sb.Append('\t'); break;
						case 'r': sb.Append('\r'); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'u':
							if (i + 4 > text.Length)
								throw new FormatException("Bad escape in JSON at " + i);
							sb.Append((char)int.Parse(text.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
							i += 4;
							break;
						default: sb.Append(escaped); break;
					}
				}
				Expect(ref i, quote);
				return sb.ToString();
			}

			void SkipSpace(ref int i)
			{
				while (i < text.Length && char.IsWhiteSpace(text[i]))
					i++;
			}

			char Peek(int i)
			{
				return i < text.Length ? text[i] : '\0';
			}

			bool Matches(int i, string word)
			{
				return string.CompareOrdinal(text, i, word, 0, word.Length) == 0;
			}

			void Expect(ref int i, char c)
			{
				if (Peek(i) != c)
					throw new FormatException("Expected '" + c + "' in JSON at " + i);
				i++;
			}
		}
	}
}
