/*
 * Builds and keeps the mapping between one entity class and its table. Load reads the class by
 * reflection and its ORM attributes into ORMPropertyInfo entries. Merge overlays settings from
 * another description of the same class. Both end in UpdateState, which rebinds every entry to the
 * live class, drops entries that cannot be mapped and resolves relation styles. GetDBFieldList and
 * GetSelectCommandText turn the result into SQL text.
 */
using System;
using PellaZo.ORM;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Reflection;
using System.Text;
namespace PellaZo.ORM.DOM
{
	/// <summary>
	/// 表示与数据库映射的实体类型信息
	/// </summary>
	[Serializable]
	public class ORMTypeInfo : ICloneable
	{
		private ORMProjectInfo _Project = null;
		/// <summary>
		/// Cached result of resolving _InstanceTypeName; Load and the setter also fill it directly.
		/// </summary>
		private Type _InstanceType = null;
		private string _InstanceTypeName = null;
		private string _TableName = null;
		private bool _Buffered = false;
		private ORMPropertyInfoList _Properties = new ORMPropertyInfoList();

		#region IORMTypeInfo 成员
		public ORMTypeInfo()
		{
		}

		[Browsable(false),XmlIgnore]
		public ORMProjectInfo Project 
		{ 
			get { return _Project; }
			set { _Project= value; }
		}
		//instance type
		[XmlIgnore]
		public Type InstanceType
		{
			// On the first read with only a name set, scans every loaded assembly and keeps the
			// first case-insensitive match. If nothing matches the field stays null, so each later
			// read scans again.
			get 
			{ 
				if ( _InstanceType == null &&_InstanceTypeName != null && _InstanceTypeName.Trim().Length > 0 )
				{
					foreach( Assembly ass in System.AppDomain.CurrentDomain.GetAssemblies())
					{
						_InstanceType = ass.GetType(_InstanceTypeName,false,true);
						if ( _InstanceType != null )
						{ 
							break;
						}
					}
				}
				return _InstanceType;
			}
			set { _InstanceType= value; }
		}

		[DefaultValue(null)]
		public string InstanceTypeName 
		{ 
			get { return _InstanceTypeName; }
			set { _InstanceTypeName= value; }
		}
		/// <summary>
		/// Accepts the exact mapped type or any subclass of it. For a mismatch it throws
		/// ArgumentException when throwException is true and otherwise returns false.
		/// </summary>
		public bool CheckInstanceType(object instance,bool throwException)
		{ 
			if ( instance == null )
			{
				throw new ArgumentNullException("instance");
			}
			Type instanceType = instance.GetType();
			if ( instanceType.Equals(InstanceType) || instanceType.IsSubclassOf(InstanceType))
			{
				return true;
			}
			if ( throwException )
			{ 
				throw new ArgumentException("instance type is not " + InstanceType.FullName);
			}
			return false;
		}

		[DefaultValue(null)]
		public string TableName 
		{ 
			get { return _TableName; }
			set { _TableName = value; }
		}

		[DefaultValue(false)]
		public bool Buffered 
		{ 
			get { return _Buffered; }
			set { _Buffered= value; }
		}

		[Browsable(false)]
		public string KeyDBFieldName 
		{ 
			// Returns the first key-flagged property even when it is ignored, so it can name a
			// different column than KeyProperty, which skips ignored keys.
			get 
			{ 
				foreach ( ORMPropertyInfo property in this.Properties )
				{
					if ( property.KeyField )
					{
						return property.DBFieldName;
					}
				}
				return null;
			}
		}

		[Browsable(false)]
		public ORMPropertyInfo KeyProperty 
		{ 
			get 
			{ 
				foreach ( ORMPropertyInfo property in this.Properties )
				{
					if ( property.KeyField && !property.Ignore)
					{
						return property;
					}
				}
				return null;
			}
		}

		[Browsable(false)]
		public string FieldNames 
		{ 
			// Joins property names, not column names, with " , ". Delay-loaded or ignored
			// properties are skipped unless they carry a relation, so a delay-loaded relation
			// property is still listed.
			get 
			{ 
				StringBuilder _sb = new StringBuilder();
				foreach (ORMPropertyInfo property in this.Properties ) 
				{
					if ( (!property.Ignore && !property.DelayLoad)|| property.HasRelation)
					{
						if ( _sb.Length > 0 )
						{ 
							_sb.Append(" , ");
						}
						_sb.Append( property.Name );
					}
				}
				return _sb.ToString();
			}
		}

		[XmlArrayItem("Property",typeof(ORMPropertyInfo))]
		public ORMPropertyInfoList Properties
		{ 
			get { return _Properties; }
			set { _Properties= value; }
		}

		/// <summary>
		/// 加载实体特性
		/// </summary>
		public int Load(Type instanceType)
		{
			if ( instanceType == null ) 
			{
				throw new ArgumentNullException("instanceType");
			}
			_InstanceType = instanceType;
			_InstanceTypeName = instanceType.FullName;
			// Without an ORMType attribute naming a table, the table name is the class's short
			// name, so Person maps to table Person.
			TableName = InstanceType.Name;
		
			ORMTypeAttribute typeAttr = (ORMTypeAttribute)Attribute.GetCustomAttribute(InstanceType,typeof(ORMTypeAttribute),true);
			if ( typeAttr != null )
			{
				if ( Util.HasContent( typeAttr.TableName ))
				{
					TableName = typeAttr.TableName;
				}
				this.Buffered = typeAttr.Buffered;
			}
			int propertyCount = 0;
			foreach( PropertyInfo propInfo in instanceType.GetProperties(BindingFlags.Public | BindingFlags.Instance ))
			{
				if (Attribute.GetCustomAttribute(propInfo,typeof(ORMIgnoreAttribute)) != null )
				{ 
					continue;
				}
				if ( !propInfo.CanRead || ! propInfo.CanWrite )
				{
					continue;
				}
				ORMPropertyInfo orpInfo = new ORMPropertyInfo() ;
				orpInfo.Name = propInfo.Name;
				orpInfo.PropertyInfo = propInfo;
				orpInfo.DBFieldName = propInfo.Name;
				ORMFieldAttribute fieldAttr = (ORMFieldAttribute)Attribute.GetCustomAttribute(propInfo,typeof(ORMFieldAttribute),true);
				if ( fieldAttr != null && Util.HasContent(fieldAttr.FieldName) )
				{
					orpInfo.DBFieldName = fieldAttr.FieldName;
				}
				if ( Attribute.GetCustomAttribute(propInfo,typeof(ORMKeyFieldAttribute),true) != null )
				{
					orpInfo.KeyField = true;
				}
				if ( Attribute.GetCustomAttribute(propInfo,typeof(ORMDelayAttribute),true) != null )
				{
					MethodInfo mi = propInfo.GetGetMethod();
					// Delay-loaded getters and setters must both be virtual and not sealed so that
					// a subclass can override them; otherwise loading stops with
					// NotSupportedException.
					if ( !(mi.IsVirtual  && !mi.IsFinal ))
					{ 
						throw new NotSupportedException(string.Format(ORMStrings.PropertyMustBeVirtualOverride_Name,instanceType.FullName + "." + propInfo.Name ));
					}
					mi = propInfo.GetSetMethod();
					if ( !(mi.IsVirtual  && !mi.IsFinal ))
					{ 
						throw new NotSupportedException(string.Format(ORMStrings.PropertyMustBeVirtualOverride_Name,instanceType.FullName + "." + propInfo.Name ));
					}
					orpInfo.DelayLoad = true;
				}
				ORMIDGenerateAttribute idGenAttr = (ORMIDGenerateAttribute)Attribute.GetCustomAttribute(propInfo,typeof(ORMIDGenerateAttribute),true);
				if ( idGenAttr != null )
				{
					orpInfo.IDGenerate = new ORMIDGenerateInfo();
					orpInfo.IDGenerate.Style = idGenAttr.Style;
					orpInfo.IDGenerate.Format = idGenAttr.Format;
				}
				ORMCommandTextAttribute cmdTextAttr = (ORMCommandTextAttribute)Attribute.GetCustomAttribute(propInfo,typeof(ORMCommandTextAttribute),true);
				if ( cmdTextAttr != null )
				{
					orpInfo.CommandText= cmdTextAttr.CommandText;
				}
				ORMCopyThisReferenceAttribute copyMemberAttr = (ORMCopyThisReferenceAttribute)Attribute.GetCustomAttribute(propInfo,typeof(ORMCopyThisReferenceAttribute),true);
				if ( copyMemberAttr != null )
				{
					orpInfo.CopyThisReferenceTarget= copyMemberAttr.Target;
				}
				ORMRelationAttribute relationAttr = (ORMRelationAttribute)Attribute.GetCustomAttribute(propInfo,typeof(ORMRelationAttribute),true);
				if ( relationAttr != null )
				{
					orpInfo.Relation = new ORMRelationInfo();
					orpInfo.Relation.Style = relationAttr.Style;
					orpInfo.Relation.ChildPropertyName = relationAttr.ChildFieldName;
					orpInfo.Relation.ParentPropertyName = relationAttr.ParentFieldName;
					orpInfo.Relation.UniteDelete = relationAttr.UniteDelete;
				}
				if ( Attribute.GetCustomAttribute(propInfo,typeof(ORMReadonlyAttribute),true) != null )
				{
					orpInfo.DBReadonly = true;
				}
				// Repeated lookup; an empty FieldName leaves the name as it is.
				fieldAttr = (ORMFieldAttribute)Attribute.GetCustomAttribute(propInfo,typeof(ORMFieldAttribute),true);
				if ( fieldAttr != null )
				{
					if ( Util.HasContent(fieldAttr.FieldName) )
					{
						orpInfo.DBFieldName = fieldAttr.FieldName;
					}
				}
			
				Properties.Add(orpInfo);
				propertyCount ++;
			}
			// This second pass runs after every property has been added, so KeyDBFieldName can see
			// the key wherever it is declared in the class.
			foreach ( ORMPropertyInfo orpInfo in  this.Properties )
			{
				// Each key field gets a default ID generation setting when no ORMIDGenerate
				// attribute gave one.
				if ( orpInfo.KeyField && orpInfo.IDGenerate == null )
				{
					orpInfo.IDGenerate = new ORMIDGenerateInfo();
				}
				if ( orpInfo.Relation != null )
				{
					ORMFieldAttribute fieldAttr = (ORMFieldAttribute)Attribute.GetCustomAttribute(orpInfo.PropertyInfo,typeof(ORMFieldAttribute),true);
					if ( fieldAttr != null  && Util.HasContent(fieldAttr.FieldName) )
					{
						orpInfo.DBFieldName = fieldAttr.FieldName;
					}
					else
					{ 
						// A relation property without an explicit column is stored under the
						// type's key column; the result is null when no key field exists.
						orpInfo.DBFieldName = this.KeyDBFieldName;
					}
				}
			}
			UpdateState();
			return propertyCount;
		}


		/// <summary>
		/// Lists column names of properties that are not ignored and have a column name.
		/// Delay-loaded string and byte[] properties are left out, but other delay-loaded types
		/// stay in. Example: Id, Name (delayed string), Photo (delayed byte[]) and Age give "Id ,
		/// Age".
		/// </summary>
		internal string GetDBFieldList()
		{ 
			StringBuilder _sb = new StringBuilder( );
			foreach (ORMPropertyInfo property in this.Properties) 
			{
				if ( !property.Ignore && Util.HasContent(property.DBFieldName) )
				{
					if ( property.DelayLoad )
					{
						Type propType = property.PropertyType;
						if ( propType.Equals(typeof(string)) || propType.Equals(typeof(byte[])) )
						{
							continue;
						}
					}
					if ( _sb.Length > 0 )
					{
						_sb.Append(" , ");
					}
					_sb.Append(property.DBFieldName);
				}
			}
			return _sb.ToString();
		}

		/// <summary>
		/// With the list above and table Person this yields "Select Id , Age From Person".
		/// </summary>
		internal string GetSelectCommandText()
		{ 
			return "Select " + this.GetDBFieldList()  + " From " + this.TableName;
		}

		#region IORMTypeInfo 成员

		/// <summary>
		/// Returns false, changing nothing, for null, for itself or when the full type names differ
		/// apart from letter case. Properties found only in the other type are cloned in. Matching
		/// properties take over only values that are set on the other side: non-empty strings, true
		/// flags and non-null settings. A flag already true is therefore never cleared. Relation
		/// Style and IDGenerate Style are always copied once the other side has that object.
		/// </summary>
		public bool Merge(ORMTypeInfo type)
		{ 
			if ( type == null || type == this ) 
			{
				return false;
			}
			if ( 0 != string.Compare(type.InstanceTypeName,this.InstanceTypeName,true) )
			{
				return false;
			}
			// The net effect is that this type always takes the other type's Buffered value.
			if ( type._Buffered != this._Buffered )
			{ 
				this._Buffered = type._Buffered;
			}

			foreach( ORMPropertyInfo propInfo in type.Properties )
			{
				ORMPropertyInfo myProp = this.Properties[propInfo.Name];
				if ( myProp == null )
				{ 
					myProp = propInfo.Clone();
					this.Properties.Add(myProp);
					continue;
				}
				//以目标的属性为标准
				if ( propInfo.Relation != null )
				{ 
					if ( myProp.Relation == null )
					{ 
						myProp.Relation = new ORMRelationInfo();
					}
					if ( Util.HasContent(propInfo.Relation.ChildPropertyName) )
					{ 
						myProp.Relation.ChildPropertyName = propInfo.Relation.ChildPropertyName;
					}
					if ( Util.HasContent(propInfo.Relation.ParentPropertyName) )
					{ 
						myProp.Relation.ParentPropertyName= propInfo.Relation.ParentPropertyName;
					}
					if ( propInfo.Relation.UniteDelete )
					{ 
						myProp.Relation.UniteDelete= true;
					}
					myProp.Relation.Style = propInfo.Relation.Style;
				}

				if ( Util.HasContent(propInfo.CommandText) )
				{ 
					myProp.CommandText= propInfo.CommandText;
				}
				if ( Util.HasContent(propInfo.DBFieldName) )
				{ 
					myProp.DBFieldName = propInfo.DBFieldName;
				}
				if ( propInfo.DelayLoad )
				{ 
					myProp.DelayLoad = propInfo.DelayLoad;
				}
				if ( propInfo.IDGenerate != null)
				{ 
					if ( myProp.IDGenerate == null )
					{ 
						myProp.IDGenerate = propInfo.IDGenerate.Clone();
					}
					else
					{ 
						myProp.IDGenerate.Style = propInfo.IDGenerate.Style;
						if ( Util.HasContent(propInfo.IDGenerate.Format))
						{ 
							myProp.IDGenerate.Format = propInfo.IDGenerate.Format;
						}
					}
				}
				if ( propInfo.Ignore )
				{ 
					myProp.Ignore = propInfo.Ignore;
				}
				if ( propInfo.KeyField )
				{ 
					myProp.KeyField = propInfo.KeyField;
				}
				if ( Util.HasContent(propInfo.CopyThisReferenceTarget))
				{ 
					myProp.CopyThisReferenceTarget = propInfo.CopyThisReferenceTarget;
				}
			}
			this.UpdateState();
			return true;
		}


		/// <summary>
		/// Needs InstanceType to resolve, because every entry is rebound through it. The loop runs
		/// from the end so that RemoveAt does not shift entries still to be visited. Entries are
		/// dropped when the class has no public instance property of that name in any letter case,
		/// when the property cannot be both read and written, or when it is an indexer.
		/// </summary>
		internal void UpdateState()
		{ 
			for ( int index = this.Properties.Count -1 ; index >= 0 ;index -- )
			{
				ORMPropertyInfo prop = this.Properties[index];
				prop.OwnerType = this;
				prop.PropertyInfo = this.InstanceType.GetProperty(prop.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if ( prop.Relation != null )
				{
					// Set before the removal checks, so even an entry that is dropped keeps a back
					// link here.
					prop.Relation.OwnerProperty = prop;
				}
				if ( prop.PropertyInfo == null ) 
				{
					this.Properties.RemoveAt(index);
					continue;
				}
				if ( !prop.PropertyInfo.CanRead || !prop.PropertyInfo.CanWrite )
				{ 
					this.Properties.RemoveAt(index);
					continue;
				}
				ParameterInfo[] parameters  = prop.PropertyInfo.GetIndexParameters( );
				if ( parameters != null && parameters.Length > 0)
				{
					this.Properties.RemoveAt(index);
					continue;
				}
				if ( prop.Relation != null )
				{ 
					// Without an explicit parent name, the relation uses the property's own
					// column, and without that the type's key column.
					if ( !Util.HasContent(prop.Relation.ParentPropertyName) )
					{ 
						if (Util.HasContent(prop.DBFieldName))
						{
							prop.Relation.ParentPropertyName = prop.DBFieldName;
						}
						else
						{
							prop.Relation.ParentPropertyName = this.KeyDBFieldName;
						}
					}
					prop.Relation.RuntimeStyle = prop.Relation.Style;
					// Auto turns into OneToMany for collection types and OneToOne for other
					// non-primitive types. A primitive type throws, and the exception leaves the
					// entries after it in the list already processed.
					if ( prop.Relation.Style == ORMRelationStyle.Auto )
					{
						Type propType = prop.PropertyInfo.PropertyType;
						if ( CollectionTypeHelper.IsCollectionType(propType) )
						{
							prop.Relation.RuntimeStyle = ORMRelationStyle.OneToMany;
						}
						else
						{
							if ( propType.IsPrimitive )
							{
								prop.Relation.RuntimeStyle = ORMRelationStyle.None; 
								throw new NotSupportedException(string.Format(ORMStrings.NotSupported_Name,propType.Name));
							}
							prop.Relation.RuntimeStyle = ORMRelationStyle.OneToOne;
						}
					}

				}
			}
		}

		#endregion

		#region ICloneable 成员

		/// <summary>
		/// Each property is cloned into the copy; Project is not copied and stays null.
		/// </summary>
		object ICloneable.Clone()
		{ 
			ORMTypeInfo type = new ORMTypeInfo();
			type._InstanceType = this._InstanceType;
			type._InstanceTypeName = this._InstanceTypeName;
			foreach( ORMPropertyInfo property in _Properties)
			{ 
				type._Properties.Add(property.Clone());
			}
			type._TableName = this._TableName;
			type._Buffered = this._Buffered;
			return type;
		}

		public ORMTypeInfo Clone()
		{ 
			return (ORMTypeInfo)((ICloneable)this).Clone();
		}

		#endregion

		/// <summary>
		/// Shows the class name and table, as in "Person-&gt;Person", and uses the stored type name
		/// when the class cannot be resolved.
		/// </summary>
		public override string ToString()
		{
			if ( InstanceType != null )
			{
				return InstanceType.Name + "->" + this.TableName;
			}
			return InstanceTypeName + "->" + this.TableName;
		}

		#endregion
	}

}
