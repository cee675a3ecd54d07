/*
 * Base for per-type mapping helpers that move values between mapped objects and database commands
 * or readers. ORMType has to be set before use: FillDBCommand expands a command template by
 * looking names up in ORMType.Properties, and GetDBPropertyValue reads the same collection. The
 * relation-aware readers ask context.Framework.GetHelper for the helper of related objects.
 * Property access, instance creation, row reading and the insert, update and delete preparation
 * are virtual, and the base versions return empty results or throw NotSupportedException, so a
 * subclass supplies them. The DBValueTo* methods and the hex helpers turn raw reader values into
 * typed values, with fixed defaults for null and DBNull.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data;
using System.IO;
using PellaZo;

namespace PellaZo.ORM.DOM
{

    /// <summary>
    /// 映像帮助器的基类
    /// </summary>
    public abstract class ORMTypeMappingHelper
    {

        /// <summary>
        /// Describes the mapped type; FillDBCommand and GetDBPropertyValue read its Properties
        /// without checking it for null.
        /// </summary>
        private ORMTypeInfo _ORMType = null;
        /// <summary>
        /// Engine stored on the helper; GetDBPropertyValue and GetKeyValueList find related helpers
        /// through context.Framework rather than through this field.
        /// </summary>
        private ORMEngine _Framework = null;

        /// <summary>
        /// 创建 ORMTypeMappingHelper 的实例
        /// </summary>
        protected ORMTypeMappingHelper() 
        {
        }

        /// <summary>
        /// 获取或设置类型的相关信息
        /// </summary>
        public ORMTypeInfo ORMType
        {
            get { return _ORMType; }
            set { _ORMType = value; }
        }

        /// <summary>
        /// ORM引擎
        /// </summary>
        public ORMEngine Framework
        {
            get { return _Framework ; }
            set { _Framework = value; }
        }

        /// <summary>
        /// 获取可以表示是否支持延迟加载
        /// </summary>
        public virtual bool SupportDelayLoad
        {
            // The base helper reports no delayed loading; a subclass overrides this to report
            // support.
            get { return false ; }
        }

        /// <summary>
        /// 获取映像的对象类型
        /// </summary>
        public virtual Type InstanceType { get
        {
            // Returns null while ORMType is unset rather than throwing.
            if( ORMType == null )
                return null;
            else
                return ORMType.InstanceType;
        } }

        /// <summary>
        /// 填充访问数据库的Command
        /// </summary>
        /// <param name="context">Command所在的数据访问上下文</param>
        /// <param name="commandText">命令的文本</param>
        /// <param name="contextInstance">命令所在的上下文的对象</param>
        /// <param name="ThisPropertyName">对象中的属性名称</param>
        /// <param name="ThisValue">对象中的值</param>
        /// <returns>成功填充返回真,否则返回假</returns>
        public virtual bool FillDBCommand(ORMContext context, string commandText, object contextInstance , string ThisPropertyName , object ThisValue)
        {
            if( context == null )
            {
                throw new ArgumentNullException( "context" );
            }
            if( context.Command == null )
            {
                throw new ArgumentNullException( "context.Command" );
            }
            // A blank template is not an error: the method returns false and leaves the command's
            // text and parameters as they were.
            if( commandText == null || commandText.Trim().Length == 0 )
                return false;
            // An instance is needed to read property values, except in code-generation mode, where
            // property descriptors are used in its place.
            if( contextInstance == null && context.ForGenerateCode == false )
            {
                throw new ArgumentNullException( "contextInstance" );
            }
            // Cleared before building, so parameters from an earlier use of the same command do
            // not stay next to the new text.
            context.Command.Parameters.Clear();
            // Splits the template on the [% and %] markers; the loop below treats even indexes as
            // literal SQL and odd indexes as the names written between the markers.
            string[] parts = CodeGenerator.AnalyseVariableString(commandText , "[%" , "%]", false);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < parts.Length; i++)
            {
                if( i % 2 == 0 )
                {
                    sb.Append( parts[i] );
                }
                else
                {
                    string PropertyName = parts[i] ;
                    bool MacroFlag = false ;
                    // Code-generation mode or a leading @ makes the name use the context's
                    // parameter style; any other name is passed to AppendParameterSQL with
                    // ParameterStyle.Macro. For example [%@Name%] yields the name Name with the
                    // context's style.
                    if( context.ForGenerateCode == true )
                    {
                        MacroFlag = true ;
                    }
                    if( PropertyName.StartsWith("@") )
                    {
                        MacroFlag = true ;
                        // The @ is dropped, so the property lookup and the parameter both use the
                        // bare name.
                        PropertyName = PropertyName.Substring(1);
                    }
                    
                    object Value = null ;
                    // Names resolve in this order, each compared without case: the caller's
                    // ThisPropertyName, then the literal ThisValue, both of which give ThisValue;
                    // otherwise a property of ORMType. An unknown name leaves Value null and still
                    // reaches AppendParameterSQL.
                    if( Util.HasContent( ThisPropertyName ) && string.Compare( PropertyName , ThisPropertyName, true) == 0 )
                    {
                        Value = ThisValue;
                    }
                    else if( string.Compare( PropertyName , "ThisValue" , true ) == 0 )
                    {
                        Value = ThisValue ;
                    }
                    else
                    {
                        ORMPropertyInfo prop = ORMType.Properties[ PropertyName ];
                        if( prop != null )
                        {
                            if( context.ForGenerateCode == true )
                            {
                                // In code-generation mode the value is the property descriptor
                                // itself, not data read from an instance.
                                Value = prop ;
                            }
                            else
                            {
                                // Reads through the virtual GetPropertyValue, so the base class
                                // alone yields null here and a subclass supplies real values.
                                Value = this.GetPropertyValue(contextInstance , prop.Name );
                            }
                        }
                    }

                    if( MacroFlag )
                    {
                        ORMDBCommand.AppendParameterSQL(sb,PropertyName,Value, context.ParameterStyle , context.Command);
                    }
                    else
                    {
                        ORMDBCommand.AppendParameterSQL(sb,PropertyName,Value, ParameterStyle.Macro , context.Command);
                    }
                }
            }
            context.Command.CommandText = sb.ToString();
            return true;
        }

        /// <summary>
        /// 读取映像的对象实例
        /// </summary>
        /// <param name="context">描述读取上下文的对象</param>
        /// <param name="reader">数据库访问阅读器</param>
        /// <param name="instance">读取的对象实例</param>
        /// <param name="relationValues">关系值</param>
        /// <returns>成功则返回真，否则返回假</returns>
        public virtual bool FillInstance(ORMContext context, IDataReader reader ,object instance , List<RelationPropertyValue> relationValues )
        {
            // The base helper fills nothing and reports failure; reading rows into objects comes
            // from a subclass override.
            return false ;
        }

        /// <summary>
        /// 设置对象的指定属性的值
        /// </summary>
        /// <param name="instance">类型实例</param>
        /// <param name="propertyName">属性名称</param>
        /// <param name="Value">属性的值</param>
        public virtual void SetPropertyValue(object instance , string propertyName , object Value )
        {
        } // methor SetPropertyValue

        /// <summary>
        /// 获取对象的指定属性的值
        /// </summary>
        /// <param name="instance">类型实例</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns>返回获得的属性的值</returns>
        public virtual object GetPropertyValue(object instance , string propertyName )
        {
            // The base class yields null for every property, and SetPropertyValue above ignores
            // its value; these two are the hooks a subclass overrides for real property access.
            return null ;
        } // func GetPropertyValue

        /// <summary>
        /// 依据对象的指定属性的值到数据库中查询得到数据
        /// </summary>
        /// <param name="context">描述操作上下文</param>
        /// <param name="instance">类型实例</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns>返回的数据</returns>
        public virtual object GetDBPropertyValue(ORMContext context, object instance, string propertyName)
        {
            // Reads the named property and, when it carries a relation, turns it into the value
            // stored in the database according to the relation's runtime style.
            if( instance == null )
                throw new ArgumentNullException( "instance" );

            ORMPropertyInfo prop = this.ORMType.Properties[ propertyName ];
            // An unknown name raises NotSupportedException with the name as its message.
            if( prop == null )
                throw new NotSupportedException( propertyName );

            object obj = GetPropertyValue(instance , prop.Name  );
            
            if( prop.Relation != null )
            {

                ORMRelationStyle style = prop.Relation.RuntimeStyle ;
                if( style == ORMRelationStyle.OneToOne )
                {
                    // For one-to-one, the stored value is the related object's child property,
                    // read through the helper the engine finds for the object's runtime type; with
                    // no helper the object itself is returned. A null object or a missing child
                    // property falls through to return obj unchanged.
                    if( prop.Relation.ChildProperty != null && obj != null ) 
                    {
                        ORMTypeMappingHelper helper = context.Framework.GetHelper( obj.GetType() );
                        if( helper != null )
                        {
                            return helper.GetPropertyValue( obj , prop.Relation.ChildProperty.Name );
                        }
                        else
                        {
                            return obj ;
                        }
                    }
                }
                else if( style == ORMRelationStyle.OneToMany )
                {
                    // For one-to-many, the stored value is this object's own parent property, not
                    // anything read from the related value.
                    ORMPropertyInfo pinfo = prop.Relation.ParentProperty ;
                    return GetPropertyValue( instance , pinfo.Name  );
                }
                else if( style == ORMRelationStyle.OneToManyWithKeyList )
                {
                    // For one-to-many with a key list, the child property of every element is
                    // joined with commas. The as-cast with ?? walks a null or non-enumerable value
                    // as an empty array, which gives an empty string.
                    ORMPropertyInfo pinfo = prop.Relation.ChildProperty ;

                    StringBuilder sb = new StringBuilder();
                    foreach( object o in ( obj as System.Collections.IEnumerable ) ?? new object[ 0 ] )
                    {
                        if( sb.Length > 0 )
                        {
                            sb.Append(",");
                        }
                        // A helper is looked up for each element, so elements of different types
                        // each use their own helper. A null child value appends nothing but still
                        // gets its comma: values 3, null, 7 give "3,,7".
                        ORMTypeMappingHelper helper = context.Framework.GetHelper( o.GetType() );
                        sb.Append( helper.GetPropertyValue( o  , pinfo.Name ) );
                    }
                    return sb.ToString( );
                }
            }
            // Properties without a relation, and relation styles not handled above, return the
            // plain value.
            return obj ;
        }

        /// <summary>
        /// 获取映像的查询指令
        /// </summary>
        public virtual string SelectCommandText
        {
            // Null in the base class; a subclass provides the select statement.
            get { return null ; }
        } // property SelectCommandText

        /// <summary>
        /// 创建映像的对象的实例
        /// </summary>
        /// <returns>映像的对象的实例</returns>
        public virtual object CreateInstance( )
        {
            return null ;
        } // func CreateInstance

        /// <summary>
        /// 获取取指定属性的命令文本
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <returns>属性的命令文本</returns>
        public virtual string GetPropertyCommandText(string propertyName)
        {
            return null;
        }

        /// <summary>
        /// 获取读取器中映像到的对象的属性的值
        /// </summary>
        /// <param name="reader">数据库访问阅读器</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns>返回值，返回DBNull,则未赋值</returns>
        public virtual object GetDBValue( IDataReader reader , string propertyName )
        {
            // The base helper always reports DBNull, meaning no value was read.
            return DBNull.Value ;
        } // func GetDBValue

        /// <summary>
        /// 从读取器获取指定的名称的字段的值
        /// </summary>
        /// <param name="reader">数据库数据访问读取器</param>
        /// <param name="fieldName">主字段名称</param>
        /// <param name="comparabilityFieldName">次字段名称</param>
        /// <param name="comparabilityFieldName2">附属的次字段名称</param>
        /// <returns>主字段名称、次字段名称的值，如果皆不存在则返回 System.DBNull.Value</returns>
        protected object InnerGetDBValue( IDataReader reader , string fieldName , string comparabilityFieldName , string comparabilityFieldName2 )
        {
            // Tries the main column name, then each fallback name that is not null, and returns
            // the first column found. Example: with columns ID and TITLE, asking for Label with
            // fallbacks Title and Caption returns the TITLE value. A column that exists but holds
            // NULL returns DBNull.Value just like a missing one, since IDataReader.GetValue
            // reports database NULL that way.
            int intOrd = GetOrdinal( reader , fieldName );
            if( intOrd >= 0 )
            {
                return reader.GetValue( intOrd )  ;
            }
            else
            {
                if( comparabilityFieldName != null )
                {
                    intOrd = GetOrdinal( reader , comparabilityFieldName );
                    if( intOrd >= 0 )
                    {
                        return reader.GetValue( intOrd )  ;
                    }
                }
                if( comparabilityFieldName2 != null )
                {
                    intOrd = GetOrdinal( reader , comparabilityFieldName2 );
                    if( intOrd >= 0 )
                    {
                        return reader.GetValue( intOrd )  ;
                    }
                }
                return System.DBNull.Value ;
            }
        }

        /// <summary>
        /// The ordinal of the named column, ignoring case, or -1 when the reader has no such column.
        /// </summary>
        private static int GetOrdinal( IDataReader reader , string fieldName )
        {
            // A linear scan over every column on each call; when names repeat, the first column
            // wins.
            for( int iCount = 0 ; iCount < reader.FieldCount ; iCount ++ )
            {
                if( string.Compare( reader.GetName( iCount ) , fieldName , true ) == 0 )
                {
                    return iCount ;
                }
            }
            return -1 ;
        }

#region 数据操作

        /// <summary>
        /// 准备删除对象命令
        /// </summary>
        /// <param name="context">数据操作上下文</param>
        /// <param name="instance">数据对象</param>
        /// <returns>成功返回真，否则返回假</returns>
        public virtual bool PrepareDeleteCommand(ORMContext context, object instance)
        {
            // This hook and the four after it throw NotSupportedException in the base class, so
            // calling one on a helper that does not override it fails at once instead of doing
            // nothing.
            throw new NotSupportedException( "Delete method" );
        }

        /// <summary>
        /// 准备插入对象命令
        /// </summary>
        /// <param name="context">数据操作上下文</param>
        /// <param name="instance">数据对象</param>
        /// <returns>成功返回真，否则返回假</returns>
        public virtual bool PrepareInsertCommand(ORMContext context, object instance)
        {
            throw new NotSupportedException( "Insert method" );
        }

        /// <summary>
        /// 准备更新对象命令
        /// </summary>
        /// <param name="context">数据操作上下文</param>
        /// <param name="instance">数据对象</param>
        /// <returns>成功返回真，否则返回假</returns>
        public virtual bool PrepareUpdateCommand(ORMContext context, object instance)
        {
            throw new NotSupportedException( "Update method" );
        }

        /// <summary>
        /// 生成ID主键
        /// </summary>
        /// <param name="context">数据操作上下文</param>
        /// <returns>ID值</returns>
        public virtual object GenerateID( ORMContext context )
        {
            throw new NotSupportedException( "GenerateID method" );
        }

        /// <summary>
        /// 获取对象关键字的值
        /// </summary>
        /// <param name="instance">数据对象</param>
        /// <returns>ID值</returns>
        public virtual object GetKeyValue( object instance )
        {
            throw new NotSupportedException( "GetKeyValue method" );
        }


        /// <summary>
        /// 获取相关对象的主键值列表字符串
        /// </summary>
        /// <param name="context">数据操作环境</param>
        /// <param name="values">数据列表</param>
        /// <param name="fieldName">字段名称</param>
        /// <returns>数据对象的主键值列表字符串</returns>
        protected object GetKeyValueList( ORMContext context , System.Collections.IEnumerable values , string fieldName )
        {
            // A null list gives DBNull.Value while an empty list gives an empty string, so the two
            // cases give different results.
            if( values == null )
            {
                return DBNull.Value ;
            }
            StringBuilder sb = new StringBuilder( );
            // The helper is resolved from the first element's type and reused for every later
            // element.
            ORMTypeMappingHelper helper = null ;
            foreach( object o in values )
            {
                if( helper == null )
                {
                    helper = context.Framework.GetHelper( o.GetType() );
                }
                object val = helper.GetPropertyValue( o , fieldName );
                // Null and DBNull values are skipped without leaving a gap: values 1, null, 5 give
                // "1,5". Each kept value is written with Convert.ToString.
                if( val != null && !System.DBNull.Value.Equals( val ) )
                {
                    if( sb.Length > 0 )
                    {
                        sb.Append(",");
                    }
                    sb.Append( System.Convert.ToString( val ) );
                }
            }

            return sb.ToString();
        }

#endregion


#region 映像 DBValueToDOM 的转换方法
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个完整的布尔值</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的布尔值</returns>
        public bool DBValueToBoolean( object v , string format )
        {
            // Every DBValueTo* method maps null and DBNull to a fixed default before converting,
            // here false; this method does not use format.
            if( v == null || DBNull.Value.Equals( v ) )
                return false ;

            return Convert.ToBoolean( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个完整的8位无符号整数。</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的8位无符号整数</returns>
        public byte DBValueToByte( object v , string format )
        {
            // Null and DBNull give 0; other values go through Convert.ToByte, which throws
            // OverflowException outside 0 to 255, for example for 300.
            if( v == null || DBNull.Value.Equals( v ) )
                return 0 ;

            return Convert.ToByte( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个完整的Unicode 16位字符</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的Unicode 16位字符</returns>
        public char DBValueToChar( object v , string format )
        {
            // Null and DBNull give the NUL character.
            if( v == null || DBNull.Value.Equals( v ) )
                return '\0' ;
            
            return Convert.ToChar( v );
        }

        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个完整的日期数据</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的日期数据</returns>
        public DateTime DBValueToDateTime( object v , string format )
        {
            // Null and DBNull give DateTime.MinValue.
            if( v == null || DBNull.Value.Equals( v ) )
                return DateTime.MinValue ;

            // With a format, the value's text is parsed exactly against it using the current
            // culture and allowing extra whitespace, and text that does not match gives
            // DateTime.MinValue instead of an exception. Without a format, Convert.ToDateTime is
            // used, and a value it cannot read throws.
            if( Util.HasContent( format ) )
            {
                DateTime dt = DateTime.MinValue ;
                if( DateTime.TryParseExact( Convert.ToString( v ) , format , null , DateTimeStyles.AllowWhiteSpaces , out dt ) )
                {
                    return dt;
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
            else
            {
                return Convert.ToDateTime( v );
            }
        }

        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个完整的数值，它表示最大到正负 (+/-) 79228162514264337593543950335 的数值，并且在需要表示小数时具有 28-29 位有效小数。</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的数值</returns>
        public decimal DBValueToDecimal( object v , string format )
        {
            // Null and DBNull give 0; format is not used.
            if( v == null || DBNull.Value.Equals( v ) )
                return 0 ;

            return Convert.ToDecimal( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个完整的双精度浮点数。</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的双精度浮点数</returns>
        public double DBValueToDouble( object v , string format )
        {
            // Null and DBNull give NaN rather than 0, unlike the integer converters, so a missing
            // value stays distinct from a stored zero.
            if( v == null || DBNull.Value.Equals( v ) )
                return double.NaN ;

            return Convert.ToDouble( v );
        }

        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个枚举值</param>
        /// <param name="type">枚举值的Type</param>
        /// <returns>转换得到的枚举值</returns>
        public object DBValueToEnum( object v , Type type )
        {
            // Null and DBNull give a boxed int 0. Strings are parsed by member name through
            // Enum.Parse, which is case-sensitive and throws for an unknown name; other values
            // come back as a boxed Int32, not as a value of the enum type.
            if( v == null || DBNull.Value.Equals( v ) )
                return 0 ;

            if( v is string )
                return Enum.Parse( type , (string)v );
            else
                return Convert.ToInt32( v );
        }

        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个全局唯一标识符（GUID）</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的全局唯一标识符（GUID）</returns>
        public Guid DBValueToGuid( object v , string format )
        {
            // Null and DBNull give Guid.Empty; anything else is turned into text and parsed by the
            // Guid constructor, which throws FormatException for text it cannot read.
            if( v == null || DBNull.Value.Equals( v ) )
                return Guid.Empty ;

            return new Guid( Convert.ToString( v ) );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个完整的16位（2字节）有符号整数。</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的16位（2字节）有符号整数</returns>
        public Int16 DBValueToInt16( object v , string format )
        {
            // Null and DBNull give 0; Convert.ToInt16 throws OverflowException outside -32768 to
            // 32767.
            if( v == null || DBNull.Value.Equals( v ) )
                return 0 ;

            return Convert.ToInt16( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个完整的32位（4字节）有符号整数。</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的32位（4字节）有符号整数</returns>
        public int DBValueToInt32( object v , string format )
        {
            if( v == null || DBNull.Value.Equals( v ) )
                return 0 ;

            return Convert.ToInt32( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个完整的64位（8字节）有符号整数。</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的64位（8字节）有符号整数</returns>
        public Int64 DBValueToInt64( object v , string format )
        {
            if( v == null || DBNull.Value.Equals( v ) )
                return 0 ;

            return Convert.ToInt64( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个完整的8位（1字节）有符号整数。</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的8位（1字节）有符号整数</returns>
        public sbyte DBValueToSByte( object v , string format )
        {
            // Null and DBNull give 0; Convert.ToSByte accepts only -128 to 127.
            if( v == null || DBNull.Value.Equals( v ) )
                return 0 ;

            return Convert.ToSByte( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个完整的单精度浮点数</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的单精度浮点数</returns>
        public float DBValueToSingle( object v , string format )
        {
            // Null and DBNull give 0f here, while DBValueToDouble gives NaN for the same input.
            if( v == null || DBNull.Value.Equals( v ) )
                return 0f ;

            return Convert.ToSingle( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue 是一个值，但返回时必需返回一个字符串。</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的字符串</returns>
        public string DBValueToString( object v , string format )
        {
            // Null and DBNull give null rather than an empty string.
            if( v == null || DBNull.Value.Equals( v ) )
                return null ;

            return Convert.ToString( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue被视为无符号的16位（2字节）整数</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的无符号的16位（2字节）整数</returns>
        public UInt16 DBValueToUInt16( object v , string format )
        {
            // Null and DBNull give 0; the unsigned converters also throw OverflowException for
            // negative input, for example -1.
            if( v == null || DBNull.Value.Equals( v ) )
                return 0 ;

            return Convert.ToUInt16( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue被视为无符号的32位（4字节）整数</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的无符号的32位（4字节）整数</returns>
        public uint DBValueToUInt32( object v , string format )
        {
            if( v == null || DBNull.Value.Equals( v ) )
                return 0 ;

            return Convert.ToUInt32( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的值
        /// </summary>
        /// <param name="v">DBValue被视为无符号的64位（8字节）整数</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换得到的无符号的64位（8字节）整数</returns>
        public ulong DBValueToUInt64( object v , string format )
        {
            if( v == null || DBNull.Value.Equals( v ) )
                return 0 ;

            return Convert.ToUInt64( v );
        }
        
        /// <summary>
        /// 将表示值的数据转换成相应的二进制数组
        /// </summary>
        /// <param name="v">DBValue 是一个二进制数组。如果格式值为HEX或者BASE64，则v是一个字符串</param>
        /// <param name="format">格式字符串</param>
        /// <returns>返回的是字节数组</returns>
        public byte[] DBValueToBinary( object v , string format )
        {
            // Null and DBNull give null.
            if( v == null || DBNull.Value.Equals( v ) )
                return null ;
            
            // A format of hex, in any letter case, decodes hexadecimal text, and any other
            // non-blank format decodes Base64. Without a format a string is still read as Base64,
            // and any other value must already be a byte array or the cast throws
            // InvalidCastException.
            if( Util.HasContent( format ) )
            {
                if( string.Compare( format , "hex" , true ) == 0 )
                {
                    return FromHexString( Convert.ToString( v ) );
                }
                else
                    return Convert.FromBase64String( Convert.ToString( v ) );
            }
            else
            {
                if( v is string )
                {
                    return Convert.FromBase64String( Convert.ToString( v ) );
                }
                else
                {
                    return (byte[])v ;
                }
            }
        }


        /// <summary>
        /// 字节数组转换成为十六进制字符串值
        /// </summary>
        /// <param name="bs">字节数组</param>
        /// <returns>返回的字符串表示</returns>
        public static string ToHexString( byte[] bs )
        {
            // Null and empty arrays both give an empty string.
            if( bs == null || bs.Length == 0 )return "" ;
            StringBuilder sb = new StringBuilder();
            
            int len = bs.Length ;
            for( int i = 0 ; i < len ; i ++)
            {
                byte b = bs[i];
                // The high nibble comes first and digits are upper case: byte 0x3A gives "3A".
                sb.Append( "0123456789ABCDEF"[b >> 4] );
                sb.Append( "0123456789ABCDEF"[b & 0xF] );
            }
            return sb.ToString( );
        }

        /// <summary>
        /// 十六进制字符串值转换成为字节数组
        /// </summary>
        /// <param name="strText">十六进制字符串值</param>
        /// <returns>返回的字节数组</returns>
        public static byte[] FromHexString( string strText )
        {
            // Characters that are not hexadecimal digits, in either case, are skipped, so
            // separators such as spaces or dashes do not matter; digits are paired in order into
            // bytes.
            MemoryStream stream = new MemoryStream( );
            int pos = 0 ;
            int val = 0 ;
            foreach( char ch in strText )
            {
                int index = "0123456789ABCDEF".IndexOf( char.ToUpper( ch ) );
                if( index < 0 ) continue ;
                // pos counts digits only, so skipped characters do not break the pairing: "1-2A F"
                // gives bytes 0x12 and 0xAF.
                if( pos % 2 == 0 )
                {
                    val = index ;
                }
                else
                {
                    val = ( val << 4 ) + index ;
                    stream.WriteByte( (byte)val );
                }
                pos ++ ;
            }
            // A leftover single digit becomes a byte of its own value: "ABC" gives 0xAB, then
            // 0x0C.
            if( pos > 0 && pos % 2 != 0 )stream.WriteByte( (byte)val );
            return stream.ToArray();
        }
#endregion

    } // class


}
