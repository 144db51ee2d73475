/*
 * Pads a list with default(T) up to size, so Count 2 and size 5 add three entries; a longer list
 * stays as it is.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	public static class ListUtils
	{
		public static void Resize<T>(this List<T> list, int size)
		{
			if (list.Count >= size)
			{
				return;
			}
			list.Capacity = size;
			var deltaSize = size - list.Count;
			for (int i = 0; i < deltaSize; i++)
			{
				list.Add(default(T));
			}
		}
	}
}
