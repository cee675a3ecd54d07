/*
 * Holds the mapping metadata for one property of a mapped type: its database column name and
 * alternative names, key, lazy-load, read-only and ignore flags, an ID generation setting, a
 * custom load command, and an optional relation to other objects. The PropertyInfo and OwnerType
 * links are set from outside and drive PropertyType, HasRelation and ToString, which return null
 * or fall back while they are unset. MatchDBFieldName compares a column name against the
 * configured names. Clone makes a deep copy of the configuration for reuse by another owner.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using PellaZo.ORM;

namespace PellaZo.ORM.DOM
{
	/// <summary>
	/// 表示类型的属性。
	/// </summary>
	[Serializable()]
	public class ORMPropertyInfo : ICloneable
	{
		private string _Name = null;
		/// <summary>
		/// Binary serialization skips this reflection handle, so after deserializing it is null
		/// until reassigned, and PropertyType then returns null.
		/// </summary>
		[NonSerialized()]
		private PropertyInfo _PropertyInfo = null;
		/// <summary>
		/// Back-reference to the owning type; Clone does not copy it, so a clone has no owner until
		/// one is assigned.
		/// </summary>
		private ORMTypeInfo _OwnerType = null;
		private string _DBFieldName = null;
		private string _ComparabilityDBFieldName = null;
		private string _ComparabilityDBFieldName2 = null;
		private string _Format=null;
		private bool _KeyField = false;
		private bool _DelayLoad = false;
		private bool _DBReadonly = false;
		private ORMIDGenerateInfo _IDGenerate = null;
		private string _CommandText = null;
		private bool _Ignore = false;
		private ORMRelationInfo _Relation = null;
		private string _CopyThisReferenceTarget = null;

		/// <summary>
		/// 唯一构造函数。
		/// </summary>
		public ORMPropertyInfo()
		{
		}

		/// <summary>
		/// 属性对象的 RuntimeName，应该和数据库字段名称相同。
		/// </summary>
		[DefaultValue(null)]
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}

		/// <summary>
		/// 用于转载时的内省。
		/// </summary>
		[Browsable(false)]
		[XmlIgnore()]
		public System.Reflection.PropertyInfo PropertyInfo
		{
			get	
			{
				return _PropertyInfo;
			}
			set
			{
				_PropertyInfo = value;
			}
		}

		/// <summary>
		/// 反射中得到的属性类型。
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		public System.Type PropertyType
		{
			get
			{
				// A null result here makes HasRelation report false even when a relation is
				// configured.
				if (_PropertyInfo == null)
					return null;
				else
					return _PropertyInfo.PropertyType;
			}
		}

		/// <summary>
		/// 属性所属的类型。
		/// </summary>
		[Browsable(false)]
		[XmlIgnore()]
		public ORMTypeInfo OwnerType
		{
			get
			{
				return _OwnerType;
			}
			set
			{
				_OwnerType = value;
			}
		}

		/// <summary>
		/// 对应的数据库字段名称，留空则使用属性的名称。
		/// </summary>
		[DefaultValue(null)]
		public string DBFieldName
		{
			get
			{
				return _DBFieldName;
			}
			set
			{
				_DBFieldName = value;
			}
		}

		/// <summary>
		/// 可比较的（CompatibleWith）数据库字段名称。
		/// </summary>
		[DefaultValue(null)]
		public string ComparabilityDBFieldName
		{
			get
			{
				return _ComparabilityDBFieldName;
			}
			set
			{
				_ComparabilityDBFieldName = value;
			}
		}
		/// <summary>
		/// 可比较的（CompatibleWith）数据库字段名称2。
		/// </summary>
		[DefaultValue(null)]
		public string ComparabilityDBFieldName2
		{
			get
			{
				return _ComparabilityDBFieldName2;
			}
			set
			{
				_ComparabilityDBFieldName2 = value;
			}
		}
		/// <summary>
		/// 运行时对应的数据库字段名称。
		/// </summary>
		internal string RuntimeDBFieldName
		{
			get
			{
				// Falls back to Name when DBFieldName is empty according to Util.HasContent, so a
				// property named "Price" with no column name maps to column "Price".
				if (Util.HasContent(DBFieldName))
					return DBFieldName;
				else
					return Name;
			}
		}
		
		/// <summary>
		/// 判断指定名称是属性对应的数据库字段名，或可比较的（CompatibleWith）的数据库字段名之一。
		/// </summary>
		/// <param name="fieldName">要判断的数据库字段名。</param>
		/// <returns>如果匹配返回true，否则返回false。</returns>
		internal bool MatchDBFieldName(string fieldName)
		{
			// Case-insensitive, and String.Compare treats two nulls as equal, so a null fieldName
			// matches when any of the three names is unset. Only the explicit DBFieldName is
			// checked, not the Name fallback used by RuntimeDBFieldName.
			if (String.Compare(DBFieldName,fieldName,true) == 0)
				return true;
			if (String.Compare(ComparabilityDBFieldName,fieldName,true) == 0)
				return true;
			if (String.Compare(ComparabilityDBFieldName2,fieldName,true) == 0)
				return true;
			return false;
		}
		/// <summary>
		/// 连接查询的时候,进行显示的格式。如果为NULL，则按数据库中的类型进行显示。
		/// </summary>
		public string Format
		{
			get{return _Format;}
			set{_Format=value;}
		}
		/// <summary>
		/// 指示该属性是否为关键字字段，该关键字用于数据加载时的Where语句。
		/// </summary>
		[DefaultValue(false)]
		public bool KeyField
		{
			get
			{
				return _KeyField;
			}
			set
			{
				_KeyField = value;
			}
		}

		/// <summary>
		/// 是否延迟加载。
		/// </summary>
		[DefaultValue(false)]
		public bool DelayLoad
		{
			get
			{
				return _DelayLoad;
			}
			set
			{
				_DelayLoad = value;
			}
		}

		/// <summary>
		/// 指示是否只读。
		/// </summary>
		[DefaultValue(false)]
		public bool DBReadonly
		{
			get
			{
				return _DBReadonly;
			}
			set
			{
				_DBReadonly = value;
			}
		}

		/// <summary>
		/// ID 生成机制。
		/// </summary>
		[DefaultValue(null)]
		public ORMIDGenerateInfo IDGenerate
		{
			get
			{
				return _IDGenerate;
			}
			set
			{
				_IDGenerate = value;
			}
		}

		/// <summary>
		/// 直接设定属性加载的时候使用的 SQL 语句。
		/// </summary>
		[DefaultValue(null)]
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

		/// <summary>
		/// 指示属性是否忽略，标记为忽略的属性将不参加映射。
		/// </summary>
		[DefaultValue(false)]
		public bool Ignore
		{
			get
			{
				return _Ignore;
			}
			set
			{
				_Ignore = value;
			}
		}

		/// <summary>
		/// 该属性参与的关系。
		/// </summary>
		[DefaultValue(null)]
		public ORMRelationInfo Relation
		{
			get
			{
				return _Relation;
			}
			set
			{
				_Relation = value;
				// Links the relation back to this property so the relation can find its owner;
				// setting null leaves any old relation's OwnerProperty unchanged.
				if (_Relation != null)
				{
					_Relation.OwnerProperty = this;
				}
			}
		}

		/// <summary>
		/// 侦测是否存在关系。
		/// </summary>
		[Browsable(false)]
		public bool HasRelation
		{
			get
			{
				if (_Relation != null)
				{
					// Uses RuntimeStyle, whereas ToString reads Style.
					switch(Relation.RuntimeStyle)
					{
						case ORMRelationStyle.OneToMany:
						case ORMRelationStyle.OneToOne:
						case ORMRelationStyle.OneToManyWithKeyList:
						{
							System.Type type = PropertyType;
							if (type != null)
							{
								// For example, a OneToMany relation on a List<Order> property
								// returns true, but the same relation on an int property returns
								// false because int is not a class.
								if (type.IsClass && (type.IsPrimitive == false))
									return true;
							}
							break;
						}
						default:
							break;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// 复制本身对象引用到此属性。该值设置为属性名称。
		/// </summary>
		[DefaultValue(null)]
		public string CopyThisReferenceTarget
		{
			get
			{
				return _CopyThisReferenceTarget;
			}
			set
			{
				_CopyThisReferenceTarget = value;
			}
		}

		/// <summary>
		/// 判断指定对象的给定属性是否已经修改过。
		/// </summary>
		/// <param name="instance">要求检查修改的实例。</param>
		/// <returns>总是返回 true。</returns>
		public bool IsValueModified(object instance)
		{
			return true;
		}

		object ICloneable.Clone()
		{
			// Copies the configuration values only; PropertyInfo and OwnerType are left null in
			// the copy.
			ORMPropertyInfo cloned = new ORMPropertyInfo();
			cloned._CommandText = _CommandText;
			cloned._DBFieldName = _DBFieldName;
			cloned._DelayLoad = _DelayLoad;
			cloned._Ignore = _Ignore;
			cloned._KeyField = _KeyField;
			cloned._Name = _Name;
			cloned._DBReadonly = _DBReadonly;
			cloned._ComparabilityDBFieldName = _ComparabilityDBFieldName;
			cloned._ComparabilityDBFieldName2 = _ComparabilityDBFieldName2;
			cloned._CopyThisReferenceTarget = _CopyThisReferenceTarget;
			cloned._Format=_Format;

			// IDGenerate and Relation are cloned rather than shared, so editing the copy does not
			// change the original. The field is assigned directly, so the Relation setter and its
			// OwnerProperty assignment do not run here.
			if (_IDGenerate != null)
			{
				cloned._IDGenerate = _IDGenerate.Clone();
			}
			if (_Relation != null)
			{
				cloned._Relation = _Relation.Clone();
			}

			return cloned;
		}

		/// <summary>
		/// 克隆一个属性对象。
		/// </summary>
		/// <returns>克隆的属性对象。</returns>
		public ORMPropertyInfo Clone()
		{
			// Typed wrapper over the explicit ICloneable implementation, so callers get an
			// ORMPropertyInfo without casting.
			return (ORMPropertyInfo)((ICloneable)this).Clone();
		}

		/// <summary>
		/// 获取此属性的描述字符串（属性名称）。
		/// </summary>
		/// <returns>返回属性的描述字符串。</returns>
		public override string ToString()
		{
			// When HasRelation is true, PropertyType is known to be non-null, so elementType.Name
			// below can be read.
			if (HasRelation)
			{
				System.Type elementType = PropertyType;
				// For a one-to-many collection property, the element type is shown instead of the
				// collection type, e.g. "Orders:OneToMany[Id->Order.CustomerId]".
				if (Relation.Style == ORMRelationStyle.OneToMany && CollectionTypeHelper.IsCollectionType(elementType))
				{
					elementType = CollectionTypeHelper.GetElementType(elementType);
				}
				return Name + ":" + Relation.Style.ToString() +
					"[" + Relation.ParentPropertyName + "->" + elementType.Name + "." +
					Relation.ChildPropertyName + "]";
			}
			else
			{
				// Before reflection data is attached, only the configured name is available.
				if (PropertyInfo == null)
				{
					return Name;
				}
				else
				{
					// Shows the raw DBFieldName, which is empty when the column name falls back to
					// the property name.
					return PropertyInfo.Name + "->" + DBFieldName;
				}
			}
		}
	}
}
