// Stand-in for C2TPro.CsvParser (CSV helper plug-in): splits CSV text into rows of fields, honouring quoted fields.
using System.Collections.Generic;
using System.Text;

namespace C2TPro
{
	public static class CsvParser
	{
		// Fields are separated by commas and rows by line breaks (\n, \r\n or \r). A field in double quotes may hold
		// commas, line breaks and doubled quotes (""), which stand for one quote. Empty lines give no row.
		public static string[][] Parse(string csv)
		{
			var rows = new List<string[]>();
			if (string.IsNullOrEmpty(csv))
				return rows.ToArray();

			var fields = new List<string>();
			var field = new StringBuilder();
			bool inQuotes = false;
			bool rowHasContent = false;
			int i = 0;

			while (i < csv.Length)
			{
				char c = csv[i];
				if (inQuotes)
				{
					if (c == '"')
					{
						if (i + 1 < csv.Length && csv[i + 1] == '"')
						{
							field.Append('"');
							i += 2;
							continue;
						}
						inQuotes = false;
					}
					else
					{
						field.Append(c);
					}
					i++;
					continue;
				}

				switch (c)
				{
					case '"':
						inQuotes = true;
						rowHasContent = true;
						break;
					case ',':
						fields.Add(field.ToString());
						field.Clear();
						rowHasContent = true;
						break;
					case '\r':
					case '\n':
						if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
							i++;
						EndRow(rows, fields, field, rowHasContent);
						rowHasContent = false;
						break;
					default:
						field.Append(c);
						rowHasContent = true;
						break;
				}
				i++;
			}

			EndRow(rows, fields, field, rowHasContent);
			return rows.ToArray();
		}

		private static void EndRow(List<string[]> rows, List<string> fields, StringBuilder field, bool rowHasContent)
		{
			if (rowHasContent)
			{
				fields.Add(field.ToString());
				rows.Add(fields.ToArray());
			}
			fields.Clear();
			field.Clear();
		}
	}
}
