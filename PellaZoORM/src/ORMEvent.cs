/*
 * Carries events between listeners. Each listener is stored under a key object, and adding again
 * with the same key replaces the earlier handler. Raise calls every handler except the one
 * registered under the sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using PellaZo.ORM.DOM;

namespace PellaZo.ORM
{
	public delegate void ORMEventHandler(object sender,ORMEventArgs args);

	public enum ORMEventStyle
	{
		Read, Modified,
		OpenConnection,
		CloseConnection
	}

	/// <summary> 
	/// 事件类 非线程安全
	/// Raise方法不支持异常处理 错误会中断后续接收对象
	/// </summary>
	public class ORMEventSender
	{
		private Dictionary<object,ORMEventHandler> _Handlers = new Dictionary<object, ORMEventHandler>();

		public ORMEventSender()
		{}

		/// <summary>
		/// 添加进程事件的委托 可添加多个
		/// </summary>
		/// <param name="key">委托对象 object</param>
		/// <param name="handler">接收对象 object</param>
		public void AddListener(object key,ORMEventHandler handler)
		{
			if ( key == null )
			{
				throw new ArgumentNullException("key");
			}
			if ( handler == null )
			{
				throw new ArgumentNullException("handler");
			}
			_Handlers[key] = handler;
		}

		public void RemoveListener(object key)
		{
			if ( key == null )
			{
				throw new ArgumentNullException("key");
			}
			if (this._Handlers.ContainsKey(key))
			{ 
				this._Handlers.Remove(key);
			}
		}

		public void Clear()
		{
			this._Handlers.Clear();
		}


		/// <summary>
		/// 发送一个进程事件
		/// </summary>
		/// <param name="sender">发送对象 object</param>
		/// <param name="args">参数属性</param>
		public void Raise(object sender,ORMEventArgs args)
		{
			ArrayList ary = new ArrayList();
			// Handlers are copied first, so a handler may add or remove listeners while Raise
			// runs. Call order follows dictionary enumeration.
			ary.AddRange(this._Handlers.Values);
			// Sender must not be null, because the dictionary lookup rejects a null key. Remove
			// drops one equal entry, so the same delegate stored under another key still runs
			// once.
			if ( this._Handlers.ContainsKey(sender))
			{ 
				ary.Remove(_Handlers[sender]);
			}
			foreach (ORMEventHandler handler in ary )
			{
				handler(sender,args);
			}
		}
	}

}
