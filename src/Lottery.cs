using System.Collections.Generic;

/// <summary>
/// Weighted random pick among added items.
/// </summary>
public class Lottery<T>
{
	private readonly List<T> items = new List<T>();
	private readonly List<float> weights = new List<float>();
	private float totalWeight;

	public int Count
	{
		get { return items.Count; }
	}

	public void Add(float weight, T item)
	{
		if (weight <= 0f)
		{
			return;
		}
		items.Add(item);
		weights.Add(weight);
		totalWeight += weight;
	}

	/// <summary>
	/// Picks an item with chance proportional to its weight; default(T) when empty. With remove
	/// the picked item leaves the lottery.
	/// </summary>
	public T PickRandomItem(bool remove = false)
	{
		if (items.Count == 0)
		{
			return default(T);
		}
		float r = UnityEngine.Random.value * totalWeight;
		int index = items.Count - 1;
		for (int i = 0; i < items.Count; i++)
		{
			r -= weights[i];
			if (r < 0f)
			{
				index = i;
				break;
			}
		}
		T item = items[index];
		if (remove)
		{
			totalWeight -= weights[index];
			items.RemoveAt(index);
			weights.RemoveAt(index);
		}
		return item;
	}
}
