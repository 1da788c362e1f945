/*
 * Keys recipe rows by Index: Initialize rebuilds the map, Find reads it, and Clear empties it so
 * Find returns null until the next Initialize.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 제작(합성) 레시피 테이블 (SystemData_Recipe)
	/// </summary>
	public class RecipeDataMgr
	{
		private Dictionary<int, SDataRecipe> dataList = new Dictionary<int, SDataRecipe>();

		public void Initialize(SDataRecipe[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			// A duplicate Index keeps the last row.
			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Index] = data[i];
		}

		public SDataRecipe Find(int index)
		{
			SDataRecipe data = null;
			dataList.TryGetValue(index, out data);
			return data;
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
