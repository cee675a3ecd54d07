/*
 * Turns a list of single-field updates into UPDATE statements, one per distinct row.
 * Update(IDbCommand) groups Values by table name, key field name and key value. It hands each
 * group to the virtual Update(IDbCommand, ArrayList), which writes the SQL, adds parameters for
 * the styles that take them and runs the command. The same command object is reused for every
 * group, and the affected-row counts are summed.
 */
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Text;
using PellaZo.ORM;

namespace PellaZo.DataSourceDom
{
    /// <summary>
    /// 描述更新操作对象
    /// </summary>
    public class UpdateValueExecuter
    {

        /// <summary>
        /// 创建更新值的描述
        /// </summary>
        public UpdateValueExecuter()
        {
        } // ctor
        
        private UpdateValueInfoList myValues = new UpdateValueInfoList();
        private ParameterStyle intParameterStyle = ParameterStyle.SQLServerStyle;
        private bool bolDebugMode = false;

        /// <summary>
        /// 需要更新的信息
        /// </summary>
        public UpdateValueInfoList Values
        {
            get { return myValues  ; }
            set { myValues = value ; }
        }

        /// <summary>
        /// 更新参数方式
        /// </summary>
        [Category("Data")]
        [DefaultValue(ParameterStyle.SQLServerStyle )]
        public ParameterStyle ParameterStyle
        {
            get { return intParameterStyle; }
            set { intParameterStyle = value; }
        }

        /// <summary>
        /// 指定是否在调试时输出命令信息
        /// </summary>
        public bool DebugMode
        {
            get { return bolDebugMode ; }
            set { bolDebugMode = value ; }
        }
        
        /// <summary>
        /// 对数据表格执行 INSERT 、 UPDATE 或 DELETE 语句。
        /// </summary>
        /// <param name="cmd"> 需要更新的数据表格。</param>
        /// <returns>返回受影响的行数。</returns>
        public int Update( IDbCommand cmd )
        {
            // Keys are the first UpdateValueInfo of each group, compared by reference; each maps
            // to the list of items sharing its table, key field and key value.
            Hashtable myKeys = new Hashtable( );
            ArrayList myFields = new ArrayList( myValues );
            int tmpInt ;
            ArrayList tblFields ;
            int intRowAffected = 0 ;

            //找出不同的主键，并保存在myKeys中
            while( myFields.Count > 0 )
            {
                // Each pass makes the first remaining item a new group; that item matches itself
                // in the scan below and is removed, so each pass shrinks myFields and the loop
                // ends. Table and key field names compare without case, the key value with case.
                // Example: Orders.Total and Orders.Status for key ID 1, plus Orders.Total for key
                // ID 2, form two groups, so two statements run.
                myKeys[ myFields[0] ] = new ArrayList( );
                foreach( UpdateValueInfo keyItem in myKeys.Keys )
                {
                    // Walking backwards keeps each removal from shifting elements that have not
                    // been checked yet.
                    for( tmpInt = myFields.Count - 1 ; tmpInt >= 0 ; tmpInt -- )
                    {
                        UpdateValueInfo item = (UpdateValueInfo)myFields[tmpInt];
                        if( string.Compare( keyItem.KeyFieldName , item.KeyFieldName , true) == 0 &&
                            string.Compare( keyItem.TableName , item.TableName , true ) == 0 &&
                            string.Compare( keyItem.KeyValue , item.KeyValue , false ) == 0)
                        {
                            tblFields = (ArrayList)myKeys[keyItem];
                            tblFields.Add( item ) ;
                            myFields.Remove( item );
                        } // if
                    } // for
                } // foreach
            } // while
            // Groups run in Hashtable order, not the order of Values; an empty Values list runs
            // nothing and returns 0.
            foreach( UpdateValueInfo keyItem in myKeys.Keys)
            {
                tblFields = (ArrayList)myKeys[keyItem] ;
                intRowAffected += this.Update( cmd , tblFields );
            } // foreach
            return intRowAffected ;
        } // func Update( IDBCommand )

        /// <summary>
        /// 对数据表进行更新操作
        /// </summary>
        /// <param name="command">数据库访问指令</param>
        /// <param name="fields">设置的字段</param>
        /// <returns>受影响行数</returns>
        protected virtual int Update( IDbCommand command , ArrayList fields )
        {
            // Builds Update T Set A = p , B = p Where K = p, with placeholder text written by
            // DataSourceUtil.AppendParameterSQL in this executer's style. Table, key field and key
            // value come from the first item; groups built by Update(IDbCommand) hold at least one
            // item and all share these.
            StringBuilder sb = new StringBuilder();
            foreach( UpdateValueInfo item in fields )
            {
                if( sb.Length > 0 )
                {
                    sb.Append(" , \r\n");
                }
                sb.Append( item.FieldName + " = " );
                DataSourceUtil.AppendParameterSQL(sb,item.FieldName , item.Value , this.ParameterStyle );
            }
            UpdateValueInfo f0 = (UpdateValueInfo)fields[0] ;
            sb.Insert( 0 , "Update " + f0.TableName + " Set ");
            sb.Append(" Where " + f0.KeyFieldName  + " = ");
            DataSourceUtil.AppendParameterSQL(sb,f0.KeyFieldName , f0.KeyValue , this.ParameterStyle );

            command.CommandText = sb.ToString();
            command.Parameters.Clear();
            // Parameter objects are added only for these four styles, in the order their
            // placeholders appear in the text: one per field, then the key. Anonymous parameters
            // get no name, so only their order ties them to the text; the other three are named
            // after the field or key field. For any other style the command gets no parameters.
            if( ParameterStyle == ParameterStyle.Anonymous ||
                ParameterStyle == ParameterStyle.Default ||
                ParameterStyle == ParameterStyle.OracleStyle || 
                ParameterStyle == ParameterStyle.SQLServerStyle )
            {
                foreach( UpdateValueInfo item in fields )
                {
                    IDataParameter pm = command.CreateParameter();
                    if( ParameterStyle == ParameterStyle.OracleStyle ||
                        ParameterStyle == ParameterStyle.SQLServerStyle ||
                        this.ParameterStyle == ParameterStyle.Default )
                    {
                        pm.ParameterName = item.FieldName;
                    }
                    pm.Value =  item.Value ;
                    command.Parameters.Add( pm );
                }
                IDataParameter pm2 = command.CreateParameter();
                if( ParameterStyle == ParameterStyle.OracleStyle || 
                    ParameterStyle == ParameterStyle.SQLServerStyle || 
                    ParameterStyle == ParameterStyle.Default )
                {
                    pm2.ParameterName = f0.KeyFieldName ;
                }
                pm2.Value = f0.KeyValue ;
                command.Parameters.Add( pm2 );
            }

            // With DebugMode on, the command is printed just before it runs, once its text and
            // parameters are final.
            if( DebugMode )
            {
                DataSourceUtil.DebugPrintCommandInfo( "Data updater" ,command );
            }
            return command.ExecuteNonQuery();
        }
    }
}
