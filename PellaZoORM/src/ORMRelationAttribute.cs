/*
 * Declares that a property is the end of a relation. Load copies Style, ParentFieldName,
 * ChildFieldName and UniteDelete into the property's ORMRelationInfo under their property-name
 * counterparts. The default Style Auto is decided later by UpdateState from the property's type.
 */
using System;

namespace PellaZo.ORM
{
	/// <summary>
	/// 表示为一个相互关系
	/// 只是标记 程序外实现操作
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ORMRelationAttribute : Attribute
	{
		private ORMRelationStyle _Style = ORMRelationStyle.Auto;
		private string _ParentFieldName = null;
		private string _ChildFieldName = null;
		private bool _UniteDelete = false;

		public ORMRelationAttribute()
		{
		}

		public ORMRelationAttribute(ORMRelationStyle style)
		{
			_Style = style; 
		}

		/// <summary>
		/// With only a child name the parent name stays null, so UpdateState later fills it from
		/// the property's column or the type's key column.
		/// </summary>
		public ORMRelationAttribute(ORMRelationStyle style,string childFieldName )
		{
			_Style = style;
			_ChildFieldName = childFieldName;
		}

		public ORMRelationAttribute(ORMRelationStyle style,string parentFieldName,string childFieldName )
		{
			_Style = style;
			_ParentFieldName = parentFieldName;
			_ChildFieldName = childFieldName;
		}

		public ORMRelationStyle Style 
		{ 
			get { return _Style; }
			set { _Style = value;}
		}

		public string ParentFieldName 
		{ 
			get { return _ParentFieldName; }
			set { _ParentFieldName = value; }
		}

		public string ChildFieldName 
		{ 
			get { return _ChildFieldName; }
			set { _ChildFieldName= value; }
		}

		public bool UniteDelete 
		{ 
			get { return _UniteDelete; }
			set { _UniteDelete= value; }
		}
	}
}
