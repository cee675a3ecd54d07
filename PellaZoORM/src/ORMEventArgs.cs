/*
 * Event data passed to ORMEventHandler. The two constructors serve engine-level events and context
 * events for one mapped type. Cancel and Result are the only writable members, so handlers use
 * them to report back to whoever raised the event.
 */
using System;

namespace PellaZo.ORM
{
	/// <summary>
	/// 定义在ORM框架中传播的调用请求事件属性(类型)
	/// </summary>
	public class ORMEventArgs : EventArgs
	{
		private ORMEngine _Framework = null;
		private ORMContext _Context = null;
		private ORMEventStyle _Style = ORMEventStyle.Read;
		private PellaZo.ORM.DOM.ORMTypeInfo _ORMType = null;
		private bool _Cancel = false;
		private object _Result = null;

		public ORMEventArgs(ORMEngine work,ORMEventStyle style)
		{
			_Framework = work;
			_Style = style;
		}

		/// <summary>
		/// The engine is taken from the context, and stays null when the context is null.
		/// </summary>
		public ORMEventArgs(ORMContext context,ORMEventStyle style,PellaZo.ORM.DOM.ORMTypeInfo type)
		{
			_Context = context ;
			if ( _Context != null )
			{
				_Framework = context.Framework;
			}
			_Style = style;
			_ORMType = type;
		}

		//对象化事物数据工作区
		public ORMEngine Framework
		{
			get { return _Framework; }
		}

		public ORMContext Context
		{ 
			get { return _Context; }
		}

		//事件类型 包括插入 更新 删除 查询类型（只读查询 非只读查询）
		public ORMEventStyle Style
		{
			get 
			{
				return _Style;
			}
		}

		//工作类型
		public PellaZo.ORM.DOM.ORMTypeInfo ORMType
		{
			get { return _ORMType; }
		}

		//输入参数可否以取消工作工作
		public bool Cancel
		{
			get { return _Cancel; }
			set {_Cancel = value;}
		}

		//返回参数代表的结果
		public object Result
		{
			get 
			{ 
				return _Result;
			}
			set 
			{ 
				_Result = value;
			}
		}
	}
}
