/*
 * Finds, by reflection, the element type and the single-argument Add method of a collection type,
 * and keeps both in static Hashtables shared by all callers. IsCollectionType relies on
 * GetElementType, which needs the type to implement IEnumerable and then takes the element type
 * from the parameter of the Add method found by GetAddMethod. The indexer's type, when present,
 * decides which Add overload is accepted.
 */
using System;
using System.Collections;
using System.Reflection;

namespace PellaZo.ORM
{
	/// <summary>
	/// 泛型集合类型帮助类
	/// </summary>
	/// <remarks>当提供一个集合类型时，可以用此帮助类获取集合元素类型及集合Add方法</remarks>
	public class CollectionTypeHelper
	{
		// 用于内部缓冲各集合类型对应的元素类型
		private static Hashtable myCollectionElementTypes = new Hashtable();

		// 用于内部缓冲各集合类型对应的集合Add方法
		private static Hashtable myAddMethods = new Hashtable();

		/// <summary>
		/// 判断提供类型是否集合类型
		/// </summary>
		/// <param name="ObjectType">提供类型</param>
		/// <returns>判断结果</returns>
		public static bool IsCollectionType(Type ObjectType)
		{
			if(ObjectType == null)
			{
				throw new ArgumentNullException("ObjectType");
			}

			// A type counts as a collection only when GetElementType finds an element type, so
			// string, arrays and types without a matching Add all yield false.
			return GetElementType(ObjectType) != null;
		}

		/// <summary>
		/// 获取集合元素类型
		/// </summary>
		/// <param name="CollectionType">集合类型</param>
		/// <returns>集合元素类型</returns>
		public static Type GetElementType(Type CollectionType)
		{
			if(CollectionType == null)
			{
				throw new ArgumentNullException("ObjectType");
			}
			// String and array types return null before the cache is consulted, so they are never
			// stored in it.
			if(CollectionType.Equals(typeof(string)))
				return null;
			//数组已经支持，无需特殊处理
			if(CollectionType.IsSubclassOf(typeof(Array)))
				return null;

			//判断是否已经缓存了改类型对应的集合元素类型，如果有，直接返回缓存值
			if(myCollectionElementTypes.ContainsKey(CollectionType))
			{
				// Null results are cached too, so a type already found not to be a collection
				// returns null here without repeating the reflection.
				return (Type)myCollectionElementTypes[CollectionType];
			}

			//对于一个标准的集合类型，一般都会实现IEnumerable接口
			Type[] types = CollectionType.GetInterfaces();
			bool bFound = false;
			foreach(Type t in types)
			{
				if(t.Equals(typeof(IEnumerable))
					|| t.IsSubclassOf(typeof(IEnumerable)))
				{
					//如果类型实现IEnumerable接口，则认为此类型为一个集合类型
					bFound = true;
					break;
				}
			}
			if(bFound)
			{
				//已经找到实现IEnumerable接口的集合类型，尝试获取对应的集合元素类型

				//对于一个泛型集合，应该存在Add方法，并且Add方法存在一个一个参数，该参数即集合元素类型
				MethodInfo method = GetAddMethod(CollectionType);
				if(method != null)
				{
					// The element type is the sole parameter of the chosen Add, e.g. Add(int) on
					// List<int> gives int.
					Type t = method.GetParameters()[0].ParameterType;
					//缓存
					myCollectionElementTypes[CollectionType] = t;
					return t;
				}
			}

			//缓存
			myCollectionElementTypes[CollectionType] = null;
			//非集合类型，返回null
			return null;
		}

		/// <summary>
		/// Only a found method is cached, so a type with no matching Add repeats the whole search
		/// on every call.
		/// </summary>
		public static MethodInfo GetAddMethod(Type CollectionType)
		{
			if(CollectionType == null)
			{
				throw new ArgumentNullException("CollectionType");
			}

			//获取已缓存的值
			if(myAddMethods.ContainsKey(CollectionType))
			{
				return (MethodInfo)myAddMethods[CollectionType];
			}

			//尝试获取对应的集合元素类型，如果集合索引存在，则第一个索引的类型为元素类型
			MemberInfo[] members = CollectionType.GetDefaultMembers();
			Type itemType = null;
			if(members != null && members.Length > 0)
			{
				foreach(MemberInfo member in members)
				{
					if(member is PropertyInfo)
					{
						// The first property among the default members, such as the indexer Item
						// of type int on List<int>, sets the expected element type.
						itemType = ((PropertyInfo)member).PropertyType;
						break;
					}
				}
			}

			//尝试获取类型Add方法
			MethodInfo[] methods = CollectionType.GetMethods(BindingFlags.Public | BindingFlags.Instance);
			foreach(MethodInfo method in methods)
			{
				if(method.Name == "Add")
				{
					ParameterInfo[] ps = method.GetParameters();
					if(ps != null && ps.Length == 1)
					{
						// With an indexer, Add must take that type or a subclass of it; without
						// one, the first one-parameter Add in GetMethods order is taken.
						if(itemType != null)
						{
							if(ps[0].ParameterType.Equals(itemType)
								|| ps[0].ParameterType.IsSubclassOf(itemType))
							{
								myAddMethods[CollectionType] = method;
								return method;
							}
						}
						else
						{
							myAddMethods[CollectionType] = method;
							return method;
						}
					}
				}
			}
			//如果没有Add方法，则认为类型非集合类型
			return null;
		}
	}
}
