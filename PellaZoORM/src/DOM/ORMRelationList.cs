/*
 * Typed wrapper over CollectionBase that stores and returns ORMRelationInfo items by position.
 */
using System;
using System.Collections;

namespace PellaZo.ORM.DOM
{
	[Serializable]
	public class ORMRelationList : CollectionBase 
	{
		public ORMRelationList()
		{
		}

		public ORMRelationInfo this[int index] 
		{  
			get  { return (ORMRelationInfo)List[index];}
		}

		public int Add(ORMRelationInfo item)
		{ 
			return List.Add(item);
		}

		public void Remove(ORMRelationInfo item)
		{ 
			List.Remove(item);
		}
	}
}
