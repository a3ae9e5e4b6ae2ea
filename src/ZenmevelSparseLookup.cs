/*
 * Holds key/value pairs both in a dictionary, for lookup by key, and in a list of pair objects,
 * for access by index in insertion order. SetItemForKey and RemovePairByKey update both together,
 * and instances are obtained only through Create because the constructor is private.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Universal;

public class ZenmevelSparseLookup<K,T>
{
	private readonly Dictionary<K, T> internalCollection = new Dictionary<K, T>();
	private readonly List<ZenmevelSparseLookupPair<K, T>> internalList = new List<ZenmevelSparseLookupPair<K, T>>();
	private ZenmevelSparseLookup()
	{
	}
	public static ZenmevelSparseLookup<K,T> Create()
	{
		ZenmevelSparseLookup<K,T> toReturn = new ZenmevelSparseLookup<K,T>();
		return toReturn;
	}
	/// <summary>
	/// The dictionary is written first, so a null key throws before the list changes. An existing
	/// pair is updated in place, which keeps its index, and a new key is appended at the end.
	/// </summary>
	public void SetItemForKey( K Key, T Item )
	{
		internalCollection[Key] = Item;
		bool foundKey = false;
		ZenmevelSparseLookupPair<K,T> pair;
		for ( int i = 0; i < internalList.Count; i++ )
		{
			pair = internalList[i];
			if ( pair.Key.Equals( Key ) )
			{
				pair.Value = Item;
				foundKey = true;
			}
		}
		if ( !foundKey )
		{
			pair = new ZenmevelSparseLookupPair<K,T>();
			pair.Key = Key;
			pair.Value = Item;
			internalList.Add( pair );
		}
	}
	public T GetItemForKey( K Key )
	{
		// Returns default(T) for an absent key, which cannot be told apart from a stored default
		// value.
		if ( !internalCollection.ContainsKey( Key ) ) return default(T);
		return internalCollection[Key];
	}
	public bool GetHasKey( K Key )
	{
		return internalCollection.ContainsKey( Key );
	}
	public int GetPairCount()
	{
		return internalCollection.Count;
	}
	public ZenmevelSparseLookupPair<K,T> GetPairByIndex( int Index )
	{
		return internalList[Index];
	}
	public void Clear()
	{
		internalCollection.Clear();
		internalList.Clear();
	}
	/// <summary>
	/// Removing a pair shifts every later index down by one.
	/// </summary>
	public void RemovePairByKey( K Key )
	{
		internalCollection.Remove( Key );
		for ( int i = 0; i < internalList.Count; i++ )
		{
			if ( internalList[i].Key.Equals( Key ) )
			{
				internalList.RemoveAt( i );
				break;
			}
		}
	}
}

public class ZenmevelSparseLookupPair<K,T>
{
	public K Key;
	public T Value;
}
