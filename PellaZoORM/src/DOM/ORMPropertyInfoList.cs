using System;
using System.Collections;
using System.Diagnostics;
using PellaZo.ORM;

namespace PellaZo.ORM.DOM
{
	/// <summary>
	/// 表示一组属性信息组成的集合。
	/// </summary>
	[DebuggerDisplay("ORMPropertyList Count={ Count }")]
    [DebuggerTypeProxy(typeof(ORMDebugView))]
    public class ORMPropertyInfoList : System.Collections.CollectionBase
	{
		/// <summary>
		/// 唯一构造函数。
		/// </summary>
		public ORMPropertyInfoList()
		{
		}

		/// <summary>
		/// 索引器，通过数字检索属性。
		/// </summary>
		/// <param name="index">索引号。</param>
		/// <returns>返回包含的属性。</returns>
		public ORMPropertyInfo this[int index]
		{
			get
			{
				return (ORMPropertyInfo)List[index];
			}
		}

		/// <summary>
		/// 索引器，通过名称检索属性。
		/// </summary>
		/// <param name="name">要查找的属性的名称。</param>
		/// <returns>返回属性对象，如果找不到属性则返回 null。</returns>
		public ORMPropertyInfo this[string name]
		{
			get
			{
				foreach(ORMPropertyInfo info in this)
				{
					// Case-insensitive. The first match wins, so a later entry with the same name
					// is never returned.
					if (String.Compare(info.Name, name, true) == 0)
					{
						return info;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// 通过数据库字段名称获取属性。
		/// </summary>
		/// <param name="name">要查找的数据库字段名称。</param>
		/// <returns>如果存在返回属性对象，不存在则返回 null。</returns>
		public ORMPropertyInfo GetByDBFieldName(string name)
		{
			foreach(ORMPropertyInfo info in this)
			{
				// Matches only an explicitly set DBFieldName. A property relying on the Name
				// fallback is not found here, and a null name returns the first entry without a
				// DBFieldName.
				if (String.Compare(info.DBFieldName, name, true) == 0)
				{
					return info;
				}
			}
			return null;
		}

		/// <summary>
		/// 根据名称查找属性。
		/// </summary>
		/// <param name="name">要查找的名称（属性或数据库字段名称均可）</param>
		/// <returns>如果找到返回属性对象，否则返回 null。</returns>
		public ORMPropertyInfo GetByName(string name)
		{
			if (name == null)
			{
				return null;
			}
			// Surrounding spaces are ignored. Every property name is tried before any field name,
			// so one entry's Name beats another entry's identical DBFieldName.
			name = name.Trim();

			foreach(ORMPropertyInfo info in this)
			{
				if (String.Compare(info.Name,name,true) == 0)
				{
					return info;
				}
			}

			foreach(ORMPropertyInfo info in this)
			{
				if (String.Compare(info.DBFieldName,name,true) == 0)
				{
					return info;
				}
			}

			return null;
		}

		/// <summary>
		/// 添加属性。
		/// </summary>
		/// <param name="item">要添加的属性对象。</param>
		public int Add(ORMPropertyInfo item)
		{
			// Returns the new index. Duplicates are not rejected.
			return List.Add(item);
		}

		/// <summary>
		/// 移除属性。
		/// </summary>
		/// <param name="item">要移除的属性对象。</param>
		public void Remove(ORMPropertyInfo item)
		{
			List.Remove(item);
		}
	}
}
