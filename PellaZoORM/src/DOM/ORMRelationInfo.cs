/*
 * Holds one relation on a mapped property: its configured Style, parent and child property names
 * and cascade flag, plus runtime links that ORMTypeInfo.UpdateState fills in (OwnerProperty and
 * RuntimeStyle). ParentProperty resolves the parent side against the owner's type.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PellaZo.ORM.DOM
{

	[Serializable]
	public class ORMRelationInfo : System.ICloneable 
	{
		private ORMPropertyInfo _OwnerProperty = null;
		private ORMRelationStyle _Style = ORMRelationStyle.Auto;
		/// <summary>
		/// Stays None until UpdateState copies Style here, resolving Auto to OneToMany or OneToOne.
		/// </summary>
		private ORMRelationStyle _RuntimeStyle = ORMRelationStyle.None;
		private string _ParentPropertyName = null;
		private string _ChildPropertyName = null;

		private ORMPropertyInfo _ChildProperty = null;
		private bool _UniteDelete = false;

		public ORMRelationInfo()
		{
		}

		[Browsable(false), XmlIgnore]
		public ORMPropertyInfo OwnerProperty 
		{ 
			get { return _OwnerProperty; }
			set { _OwnerProperty = value;}
		}

		public ORMRelationStyle Style 
		{ 
			get { return _Style; }
			set { _Style = value;}
		}

		[XmlIgnore,Browsable(false)]
		public ORMRelationStyle RuntimeStyle 
		{ 
			get { return _RuntimeStyle; }
			set { _RuntimeStyle = value; }
		}

		public string ParentPropertyName 
		{ 
			get { return _ParentPropertyName; }
			set { _ParentPropertyName = value; }
		}


		/// <summary>
		/// Null while OwnerProperty is unset. A parent name that is not found on the owner's type
		/// falls back just like an empty name: one-to-one uses OwnerProperty, other styles use the
		/// type's KeyProperty, which can itself be null.
		/// </summary>
		internal ORMPropertyInfo ParentProperty 
		{
			get 
			{
				if ( OwnerProperty == null ) return null;
				if ( Util.HasContent(ParentPropertyName) )
				{
					ORMPropertyInfo propInfo = OwnerProperty.OwnerType.Properties.GetByName(ParentPropertyName);
					if ( propInfo == null)
					{
						if (RuntimeStyle == ORMRelationStyle.OneToOne)
						{
							propInfo = OwnerProperty;
						}
						else
						{
							propInfo =  OwnerProperty.OwnerType.KeyProperty;
						}
					}
					return propInfo;
				}
				else
				{
					if (RuntimeStyle == ORMRelationStyle.OneToOne)
					{
						return OwnerProperty;
					}
					return OwnerProperty.OwnerType.KeyProperty;
				}
			}
		}
		public string ChildPropertyName 
		{ 
			get { return _ChildPropertyName; }
			set { _ChildPropertyName= value; }
		}

		internal ORMPropertyInfo ChildProperty 
		{
			get { return _ChildProperty; }
			set { _ChildProperty = value; }
		}

		[DefaultValue(false)]
		public bool UniteDelete 
		{ 
			get { return _UniteDelete; }
			set { _UniteDelete= value; }
		}

		/// <summary>
		/// Copies configured values only; OwnerProperty, RuntimeStyle and ChildProperty keep their
		/// defaults until UpdateState runs on the new owner type, which sets the first two.
		/// </summary>
		object ICloneable.Clone()
		{ 
			ORMRelationInfo ri = new ORMRelationInfo();
			ri._ChildPropertyName = this._ChildPropertyName;
			ri._ParentPropertyName = this._ParentPropertyName;
			ri._Style = this._Style;
			ri._UniteDelete = this._UniteDelete;
			return ri;
		}

		public ORMRelationInfo Clone()
		{ 
			return (ORMRelationInfo)((ICloneable)this).Clone();
		}
	}
}
