/*
 * Describes one field change on one row: the table, the field, the new value, and the key field
 * and key value that pick the row. Create builds an instance from qualified table.field names, and
 * UpdateValueExecuter puts instances sharing table, key field and key value into one statement.
 * The value is hidden from XML serialization and is carried as text through ValueString.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PellaZo.DataSourceDom
{
    /// <summary>
    /// 描述更新值的相关信息
    /// </summary>
    [Serializable ]
    public class UpdateValueInfo
    {
        /// <summary>
        /// 创建更新值的相关信息
        /// </summary>
        /// <param name="bindFieldName">绑定的更新字段名称</param>
        /// <param name="keyFieldName">绑定的更新关键字名称</param>
        /// <param name="keyValue">关键字的值</param>
        /// <param name="Value">更新的值</param>
        /// <returns>更新值的相关信息实例</returns>
        public static UpdateValueInfo Create( string bindFieldName , string keyFieldName ,string keyValue , object Value )
        {
            // Both names must be non-blank and qualified as table.field with the same table,
            // compared without case; any other input gives null rather than an exception.
            if( bindFieldName == null || bindFieldName.Trim().Length == 0 )
                return null ;

            if( keyFieldName == null || keyFieldName.Trim().Length == 0 )
                return null ;

            bindFieldName = bindFieldName.Trim();
            keyFieldName = keyFieldName.Trim();
            int index = bindFieldName.IndexOf('.');
            // Only the first dot splits, and a dot at the very start does not count because index
            // must be above 0: "a.b.c" gives table a and field b.c, while ".x" gives null.
            if( index > 0 )
            {
                string tableName = bindFieldName.Substring(0,index).Trim();
                bindFieldName = bindFieldName.Substring(index + 1).Trim() ;

                //------------
                index = keyFieldName.IndexOf('.');
                if( index > 0 )
                {
                    string tblName2 = keyFieldName.Substring(0,index).Trim();
                    keyFieldName = keyFieldName.Substring(index + 1).Trim();
                    // The table name kept is the one from the bound field: Create("Orders.Total",
                    // "orders.ID", "5", 10) gives table Orders, field Total, key field ID and key
                    // value "5".
                    if( string.Compare(tableName , tblName2 , true ) == 0 )
                    {
                        UpdateValueInfo vi = new UpdateValueInfo();
                        vi.TableName = tableName ;
                        vi.FieldName = bindFieldName ;
                        vi.KeyFieldName = keyFieldName ;
                        vi.Value = Value ;
                        vi.KeyValue = keyValue ;
                        return vi;
                    }
                }
            }
            return null;
        }

        private string strTableName = null ;
        private string strKeyFieldName = null ;
        private string strKeyValue = null ;
        private string strFieldName = null ;
        private object objValue = null ;

        /// <summary>
        /// Left out of binary serialization; the XmlIgnore on Source keeps it out of XML as well.
        /// </summary>
        [ NonSerialized ]
        private object objSource = null ;

        /// <summary>
        /// 表名称
        /// </summary>
        public string TableName
        {
            get { return strTableName ; }
            set { strTableName = value ; }
        }

        /// <summary>
        /// 关键字字段名称
        /// </summary>
        public string KeyFieldName
        {
            get { return strKeyFieldName ; }
            set { strKeyFieldName = value ; }
        }

        /// <summary>
        /// 关键字的值
        /// </summary>
        public string KeyValue
        {
            get { return strKeyValue ; }
            set { strKeyValue = value ; }
        }

        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName
        {
            get { return strFieldName ; }
            set { strFieldName = value ; }
        }
        
        /// <summary>
        /// 操作的值
        /// </summary>
        [Browsable(false)]
        [ XmlIgnore ]
        public object Value
        {
            get { return objValue ; }
            set { objValue = value ; }
        }

        /// <summary>
        /// 操作的字符串值
        /// </summary>
        public string ValueString
        {
            // Reading converts the stored value with Convert.ToString, which gives an empty string
            // for null. Writing stores the string itself, so a value read back through XML is a
            // string, not its original type.
            get { return Convert.ToString(objValue) ; }
            set { objValue = value ; }
        }


        /// <summary>
        /// 当前操作值所在的对象 ， 不会被序列化 。
        /// </summary>
        [ XmlIgnore]
        [ Browsable(false) ]
        public object Source
        {
            get { return objSource ; }
            set { objSource = value ; }
        }

        /// <summary>
        /// 创建更新值的相关信息
        /// </summary>
        public UpdateValueInfo()
        {
        } // ctor
    }
}
