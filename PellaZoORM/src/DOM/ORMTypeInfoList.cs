/*
 * List of mapped entity types that can be looked up by position, by runtime Type or by full type
 * name. Lookup by Type also matches subclasses of a listed type.
 */
using System;
using System.Collections;
namespace PellaZo.ORM.DOM
{
	[Serializable,System.Diagnostics.DebuggerTypeProxy(typeof(ORMDebugView)),System.Diagnostics.DebuggerDisplay("ORMTypeList Count={ Count }")]
	public class ORMTypeInfoList :CollectionBase 
	{
		public ORMTypeInfo this[int index] 
		{  
			get  { return (ORMTypeInfo)List[index];}
		}


		/// <summary>
		/// Returns the first entry whose type equals t or is a base class of t, so the order of Add
		/// calls decides which entry a subclass gets. Null returns null.
		/// </summary>
		public ORMTypeInfo this[Type t] 
		{
			get 
			{ 
				if ( t == null )
				{ 
					return null;
				}
				foreach (ORMTypeInfo type in this)
				{ 
					if ( type.InstanceType.Equals(t) || t.IsSubclassOf(type.InstanceType))
					{ 
						return type;
					}
				}
				return null;
			}
		}

		

		/// <summary>
		/// Compares full type names without regard to letter case.
		/// </summary>
		public ORMTypeInfo this[string name] 
		{
			get 
			{ 
				foreach (ORMTypeInfo type in this)
				{ 
					if ( 0 == string.Compare(type.InstanceTypeName,name,true) )
					{ 
						return type;
					}
				}
				return null;
			}
		}

		public bool Contains(ORMTypeInfo item)
		{
			return List.Contains(item);
		}

		/// <summary>
		/// True also when only a base class of the given type is listed.
		/// </summary>
		public bool Contains(System.Type type)
		{
			return this[ type ] != null;
		}

		public int Add(ORMTypeInfo type)
		{ 
			return List.Add(type);
		}

		public void Remove(ORMTypeInfo item)
		{ 
			List.Remove(item);
		}
	}
}
