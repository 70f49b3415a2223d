/*
 * Picks a random item with probability proportional to its weight, using a plain weight holder
 * class. Negative weights count as zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeightedObject : IWeightedObject {
	public WeightedObject(int weight) {
		this.Weight = weight;
	}

	#region IWeightedObject implementation
	public int Weight {
		get;
		set;
	}
	#endregion
}

public static class WeightedObjectHelper {
	public static T get_random_object<T>(IList<T> objects) where T : IWeightedObject {
		if( objects.Count <= 0 ) {
			return default(T);
		}
		int total_weight = get_total_weight(objects);
		if( total_weight == 0 ) {
			return default(T);
		}

		// Example: weights 2, 0, 3 total 5. A roll of 2 drops to 0 after the first item, stays 0
		// after the second, then reaches -3 and picks the third. An empty list or all-zero weights
		// return default(T).
		int index = Random.Range(0, total_weight);
		for( int i = 0; i < objects.Count; ++i ) {
			index -= Mathf.Max(objects[i].Weight, 0);
			if( index < 0 ) {
				return objects[i];
			}
		}
		return default(T);
	}

	public static int get_total_weight<T>(this IList<T> objects) where T : IWeightedObject {
		int total = 0;
		for( int i = 0; i < objects.Count; ++i ) {
			total += Mathf.Max(objects[i].Weight, 0);
		}
		return total;
	}

	//Deprecated Naming
	public static T get_random_weighted_entry<T>(this IList<T> source) where T : IWeightedObject {
        return get_random_object(source);
    }
}
