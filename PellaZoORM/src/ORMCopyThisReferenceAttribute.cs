/*
 * Property attribute holding one string, Target, set from its constructor argument and settable
 * afterwards; the code here only stores it.
 */
using System;

namespace PellaZo.ORM
{
	/// <summary>
	/// 指示将本身对象引用复制到目标属性，Target 为属性名称
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ORMCopyThisReferenceAttribute : Attribute
	{
		private string _Target = null;

		public ORMCopyThisReferenceAttribute(string target)
		{
			_Target = target;
		}

		public string Target
		{
			get { return _Target; }
			set { _Target = value; }
		}
	}
}
