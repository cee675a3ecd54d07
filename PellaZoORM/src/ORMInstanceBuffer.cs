/*
 * Keeps created instances in a two-level store: an outer table maps a Type to an inner table,
 * which maps key.ToString() to the instance. Save and Get reach the inner table through GetTable,
 * so a request for a base type may land in a table registered under a derived type. Entries stay
 * until removed or cleared, and each ORMInstanceBuffer holds its own store.
 */
using System;
using System.Collections;

namespace PellaZo.ORM
{
	/// <summary>
	/// 用于缓冲生成的实例
	/// </summary>
	/// <remarks>对于框架内部生成的实例，除了原始类型(数值、字符串、DateTime)外，无须重复生成，此类为缓冲这些实例而设计</remarks>
	public class ORMInstanceBuffer
	{
		/// <summary>
		/// 缓冲表
		/// </summary>
		/// <remarks>用于存储缓冲实例的缓冲表</remarks>
		private Hashtable myBuffer = new Hashtable();

		/// <summary>
		/// 构造方法
		/// </summary>
		public ORMInstanceBuffer()
		{

		}

		/// <summary>
		/// 内部方法：获取缓冲表
		/// </summary>
		/// <param name="instanceType">实例类型</param>
		/// <returns>与类型相关的缓冲表实例</returns>
		/// <remarks>每一类型对应一个缓冲表实例</remarks>
		private Hashtable GetTable(Type instanceType)
		{
			if(instanceType == null)
				return null;

			// Scans registered types in Hashtable order and returns the first that equals
			// instanceType or derives from it, so with several derived tables the one chosen
			// depends on enumeration order.
			foreach(Type t in this.myBuffer.Keys)
			{
				if(instanceType.Equals(t) || t.IsSubclassOf(instanceType))
				{
					return (Hashtable)this.myBuffer[t];
				}
			}
			return null;
		}

		/// <summary>
		/// 检索已缓冲的实例
		/// </summary>
		/// <param name="key">惟一键</param>
		/// <returns>实例引用</returns>
		public object GetBufferedInstance(object key, Type instanceType)
		{
			if(key == null)
			{
				return null;
			}

			if(instanceType == null)
			{
				throw new ArgumentNullException("instanceType");
			}

			Hashtable table = this.GetTable(instanceType);
			if(table != null)
			{
				// Keys are compared by their string form, so the int 5 and the string "5" address
				// the same entry.
				string sKey = key.ToString();
				return table[sKey];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 缓冲实例
		/// </summary>
		/// <param name="instanceType">实例类型</param>
		/// <param name="key">惟一键</param>
		/// <param name="instance">实例引用</param>
		public void SaveBufferedInstance(Type instanceType, object key, object instance)
		{
			if(key == null)
			{
				throw new ArgumentNullException("key");
			}
			if(instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			Hashtable table = this.GetTable(instanceType);
			// A new inner table is registered under instanceType only when no equal or derived
			// type already has one; otherwise the instance goes into that existing table.
			if(table == null)
			{
				table = new Hashtable();
				myBuffer[instanceType] = table;
			}
			table[key.ToString()] = instance;
		}

		/// <summary>
		/// 将指定实例从缓冲表中移除
		/// </summary>
		/// <param name="key">惟一键</param>
		/// <param name="instance">已缓冲的实例</param>
		public void RemoveBufferedInstance(object key, object instance)
		{
			if(key == null)
			{
				throw new ArgumentNullException("key");
			}
			if(instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			// The table is looked up from instance.GetType(), so it is found only if registered
			// under that runtime type or a subclass of it.
			Hashtable table = this.GetTable(instance.GetType());
			if(table != null)
			{
				string sKey = key.ToString();
				if(table.ContainsKey(sKey))
				{
					table.Remove(sKey);
				}
			}
		}

		/// <summary>
		/// 清空缓冲表
		/// </summary>
		/// <remarks>移除所有已缓冲的实例</remarks>
		public void Clear()
		{
			myBuffer.Clear();
		}

		public void Clear(Type instanceType)
		{
			if(instanceType != null)
			{
				// Only a table registered under exactly this type is dropped; tables of derived
				// types remain.
				if(myBuffer.ContainsKey(instanceType))
				{
					myBuffer.Remove(instanceType);
				}
			}
		}
	}
}
