/*
 * Serializable CollectionBase list whose typed Add, Remove and indexer take and return
 * ORMDictionaryInfo items.
 */
using System;
using System.Collections;

namespace PellaZo.ORM.DOM
{
	/// <summary>
	/// Typed list of dictionaries.
	/// </summary>
	[Serializable]
	public class ORMDictionaryInfoList : CollectionBase
	{
		public ORMDictionaryInfoList()
		{
		}

		public ORMDictionaryInfo this[int index]
		{
			get { return (ORMDictionaryInfo)List[index]; }
		}

		public int Add(ORMDictionaryInfo item)
		{
			return List.Add(item);
		}

		public void Remove(ORMDictionaryInfo item)
		{
			List.Remove(item);
		}
	}
}
