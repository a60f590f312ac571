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

		/// <summary>Shuffles the list in place (Fisher-Yates) with the given random.</summary>
		public static void Shuffle<T>(this IList<T> list, System.Random random)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				T item = list[i];
				list[i] = list[j];
				list[j] = item;
			}
		}

		/// <summary>An item picked at random; throws on an empty list.</summary>
		public static T Random<T>(this IList<T> list, System.Random random)
		{
			return list[random.Next(list.Count)];
		}

		/// <summary>A value in [0, 1).</summary>
		public static float Value(this System.Random random)
		{
			return (float)random.NextDouble();
		}
	}
}
