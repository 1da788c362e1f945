// Stand-in for the game's server: the attendance, achievement, collection and item rows it reads from data/.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class GameData
	{
		// The attendance row of that day (Lete gift rows or the plain attendance ones), or null.
		public JsonNode AttendanceDay(bool leteGift, int day)
		{
			foreach (JsonNode row in Rows("attendance.telrenix", "SystemData_AttendanceEvent"))
			{
				if (((bool?)row["LeteGift"] ?? false) == leteGift && ((int?)row["Day"] ?? 0) == day)
					return row;
			}
			return null;
		}

		// The achievements: per index its grade rows in order (grade 1 first).
		public Dictionary<int, List<JsonNode>> Achievements()
		{
			Dictionary<int, List<JsonNode>> result = new Dictionary<int, List<JsonNode>>();
			foreach (JsonNode row in Rows("defaultdata.telrenix", "SystemData_Achievement"))
			{
				int index = (int?)row["Index"] ?? 0;
				List<JsonNode> grades;
				if (!result.TryGetValue(index, out grades))
					result.Add(index, grades = new List<JsonNode>());
				grades.Add(row);
			}
			return result;
		}

		// The collection book row of that index and grade, or null.
		public JsonNode Collection(int index, int grade)
		{
			foreach (JsonNode row in Rows("collectionbooks.telrenix", "SystemData_Collection"))
			{
				if (((int?)row["Index"] ?? 0) == index && ((int?)row["Grade"] ?? 0) == grade)
					return row;
			}
			return null;
		}

		// The item rows of an item group.
		public List<JsonNode> ItemsOfGroup(string group)
		{
			List<JsonNode> result = new List<JsonNode>();
			foreach (JsonNode row in Rows("defaultdata.telrenix", "SystemData_Item"))
			{
				if ((string)row["Group"] == group)
					result.Add(row);
			}
			return result;
		}
	}
}
