/*
 * Keeps premium shop rows keyed by Index and answers lookups by number, by id string, by category
 * or by trade type. Initialize clears and refills the map, and a repeated Index keeps the last
 * row; Clear empties it.
 */
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 프리미엄 상점 테이블 (SystemData_PremiumShop, premiumshop 번들)
	/// </summary>
	public class PremiumDataMgr
	{
		private Dictionary<int, SDataPremiumShop> dataList = new Dictionary<int, SDataPremiumShop>();

		public void Initialize(SDataPremiumShop[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Index] = data[i];
		}

		public SDataPremiumShop Find(int index)
		{
			SDataPremiumShop data = null;
			dataList.TryGetValue(index, out data);
			return data;
		}

		/// <summary>
		/// 상품 아이디(인덱스 문자열)로 조회
		/// </summary>
		public SDataPremiumShop Find(string index)
		{
			int value = 0;
			// An id that does not parse as an int, such as "abc" or null, gives null instead of
			// throwing; "12" looks up index 12.
			if (int.TryParse(index, out value) == false)
				return null;
			return Find(value);
		}

		/// <summary>
		/// 카테고리의 판매중인 상품 목록
		/// </summary>
		public List<SDataPremiumShop> GetPremiumsByCategory(PremiumShopCategory category)
		{
			List<SDataPremiumShop> result = new List<SDataPremiumShop>();
			// Scans every row on each call and returns a new list, empty when nothing matches. The
			// order follows dictionary enumeration, not a sort; the trade type query works the
			// same way.
			foreach (var data in dataList.Values)
			{
				if (data.Category == category)
					result.Add(data);
			}
			return result;
		}

		/// <summary>
		/// 구매 방식별 상품 목록
		/// </summary>
		public List<SDataPremiumShop> GetPremiumsByTradeType(TradeType type)
		{
			List<SDataPremiumShop> result = new List<SDataPremiumShop>();
			foreach (var data in dataList.Values)
			{
				if (data.BuyType == type)
					result.Add(data);
			}
			return result;
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
