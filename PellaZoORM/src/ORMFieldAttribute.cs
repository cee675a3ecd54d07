/*
 * Property attribute carrying a settable database column name; CustomerClass uses it to map ID to
 * CustomerID.
 */
using System;

namespace PellaZo.ORM
{
	/// <summary>
	/// 指示属性对应的数据库字段名称
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ORMFieldAttribute : Attribute
	{
		private string _FieldName = null;

		public ORMFieldAttribute(string fieldName)
		{
			_FieldName = fieldName;
		}

		public string FieldName
		{
			get { return _FieldName; }
			set { _FieldName = value; }
		}
	}
}
