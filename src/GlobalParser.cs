/*
 * Generic helpers for collecting dictionary values into a list, drawing distinct random elements,
 * and reading an int from any object.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 자주 쓰는 변환 도우미.
/// </summary>
public static class GlobalParser
{
	// 딕셔너리의 값들을 리스트로
	public static List<V> ToList<K, V>(Dictionary<K, V> dic)
	{
		List<V> list = new List<V>();
		if (dic == null)
			return list;

		foreach (KeyValuePair<K, V> pair in dic)
		{
			list.Add(pair.Value);
		}

		return list;
	}

	// 리스트에서 겹치지 않게 count 개를 무작위로 뽑습니다.
	public static List<T> TakeRandom<T>(List<T> list, int count)
	{
		// Drawing from a copy leaves the caller's list untouched. Drawing stops at count or when
		// the pool runs out, so a count larger than the list returns every element in random
		// order.
		List<T> pool = new List<T>(list);
		List<T> result = new List<T>();

		while (result.Count < count && pool.Count > 0)
		{
			// The integer Random.Range excludes its upper bound, so the index always falls inside
			// the pool.
			int index = UnityEngine.Random.Range(0, pool.Count);
			result.Add(pool[index]);
			pool.RemoveAt(index);
		}

		return result;
	}

	// 숫자가 아니면 0
	public static int ParseInt(object value)
	{
		if (value == null)
			return 0;

		if (value is int)
			return (int)value;

		int result = 0;
		// A failed parse leaves result at 0; for example, "12" gives 12 and "1.5" gives 0.
		int.TryParse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), out result);
		return result;
	}
}
