using System;
using System.Collections.Generic;
using System.Linq;

/* Sorts ISortable arrays and lists in place, ascending by the key the SortType names
   (SortType.None leaves them as they are). A stable sort keeps items with equal keys
   in the order they had. */
public static class SortingHelper {

	public static void sort<T>(T[] items, SortType sort_type, bool is_stable = false) where T : ISortable {
		Comparison<T> comparison = get_comparison<T>(sort_type);
		if (comparison == null) {
			return;
		}

		if (is_stable) {
			T[] sorted = items.OrderBy(x => x, Comparer<T>.Create(comparison)).ToArray();
			Array.Copy(sorted, items, sorted.Length);
		} else {
			Array.Sort(items, comparison);
		}
	}

	public static void sort<T>(List<T> items, SortType sort_type, bool is_stable = false) where T : ISortable {
		Comparison<T> comparison = get_comparison<T>(sort_type);
		if (comparison == null) {
			return;
		}

		if (is_stable) {
			List<T> sorted = items.OrderBy(x => x, Comparer<T>.Create(comparison)).ToList();
			items.Clear();
			items.AddRange(sorted);
		} else {
			items.Sort(comparison);
		}
	}

	static Comparison<T> get_comparison<T>(SortType sort_type) where T : ISortable {
		switch (sort_type) {
			case SortType.DisplayName:
				return (x, y) => string.CompareOrdinal(x.DisplayName, y.DisplayName);
			case SortType.ObjectName:
				return (x, y) => string.CompareOrdinal(x.ObjectName, y.ObjectName);
			case SortType.Weight:
				return (x, y) => x.SortWeight.CompareTo(y.SortWeight);
		}

		return null;
	}
}
