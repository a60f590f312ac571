using System.Collections.Generic;

namespace RaldeRa
{
	public static class CollectionExtensions
	{
		/// <summary>Inserts after every item that is not greater, so equal items keep their order.</summary>
		public static void InsertInOrder<T>(this List<T> list, T item, IComparer<T> comparer = null)
		{
			comparer = comparer ?? Comparer<T>.Default;
			int index = list.Count;
			while (index > 0 && comparer.Compare(list[index - 1], item) > 0)
			{
				index--;
			}
			list.Insert(index, item);
		}
	}
}
