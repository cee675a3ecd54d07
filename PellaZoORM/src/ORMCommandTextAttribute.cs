using System;

namespace PellaZo.ORM
{
	/// <summary>
	/// 用于指示加载命令的自定义特性。
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
	public class ORMCommandTextAttribute : System.Attribute
	{
		private string _CommandText = null;

		/// <summary>
		/// 唯一构造函数。
		/// </summary>
		public ORMCommandTextAttribute()
		{
		}

		/// <summary>
		/// 含参构造函数，给定加载命令。
		/// </summary>
		/// <param name="commandText">指定的加载命令。</param>
		public ORMCommandTextAttribute(string commandText)
		{
			// Usable on a class or a property. With the parameterless constructor CommandText
			// stays null unless set.
			_CommandText = commandText;
		}

		/// <summary>
		/// 加载命令。
		/// </summary>
		public string CommandText
		{
			get
			{
				return _CommandText;
			}
			set
			{
				_CommandText = value;
			}
		}
	}
	/// <summary>
	/// 指示属性被忽略，不参加映射。
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ORMIgnoreAttribute : System.Attribute
	{
		/// <summary>
		/// Carries no data; only its presence marks a property to skip.
		/// </summary>
		public ORMIgnoreAttribute()
		{
		}
	}
	
}
