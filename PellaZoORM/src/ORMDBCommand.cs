/*
 * Runs one SQL text with named parameters through an ORMEngine. Each Execute method first raises
 * the engine's EventSender with a Read or Modified style, and a listener that sets Cancel stops
 * the call before the database is touched. Otherwise a fresh provider command is built from the
 * engine, filled with the text and the parameter list in order, and run. The last command built is
 * kept, then disposed when the next is prepared or on Dispose. Two static helpers build
 * placeholders and And-joined condition text, adding values to a command's parameter list as they
 * go.
 */
using System;
using System.Data;
using System.Text;
using PellaZo.DataSourceDom;

namespace PellaZo.ORM
{
    /// <summary>
    /// 描述ORM执行的数据库命令，命令在引擎的连接上执行
    /// </summary>
    public class ORMDBCommand : IDisposable
    {
        /// <summary>
        /// Null after the parameterless constructor; it must be set before any Execute call, since
        /// CheckUserCancel and PrepareCommand both dereference it.
        /// </summary>
        private ORMEngine _Framework = null;
        private string _CommandText = null;
        private ORMDBParameterList _Parameters = new ORMDBParameterList();
        /// <summary>
        /// Overwritten by every Execute call, so it only reports the most recent one.
        /// </summary>
        private bool _UserCancel = false;
        /// <summary>
        /// The provider command from the last PrepareCommand, held so it can be disposed later
        /// rather than at the end of each Execute call.
        /// </summary>
        private IDbCommand myCommand = null;

        public ORMDBCommand()
        {
        }

        public ORMDBCommand( ORMEngine work )
        {
            _Framework = work;
        }

        /// <summary>
        /// ORM引擎
        /// </summary>
        public ORMEngine Framework
        {
            get { return _Framework; }
            set { _Framework = value; }
        }

        /// <summary>
        /// 命令文本
        /// </summary>
        public string CommandText
        {
            get { return _CommandText; }
            set { _CommandText = value; }
        }

        /// <summary>
        /// 命令参数列表
        /// </summary>
        public ORMDBParameterList Parameters
        {
            get { return _Parameters; }
        }

        /// <summary>
        /// 最后一次执行是否被事件接收者取消
        /// </summary>
        public bool UserCancel
        {
            get { return _UserCancel; }
        }

        /// <summary>
        /// Raises the engine's EventSender; a listener that sets Cancel stops the command.
        /// </summary>
        private bool CheckUserCancel( ORMEventStyle style )
        {
            ORMEventArgs args = new ORMEventArgs( ORMEngine.CurrentContext , style , null );
            _Framework.EventSender.Raise( this , args );
            // A listener may set Cancel; its final value decides whether the caller goes on to
            // build and run a command.
            _UserCancel = args.Cancel;
            return _UserCancel;
        }

        /// <summary>
        /// Makes a command on the engine's connection, which is opened on demand.
        /// </summary>
        private IDbCommand PrepareCommand()
        {
            // Only one provider command is alive per ORMDBCommand, because the previous one is
            // disposed before it is replaced.
            if( myCommand != null )
            {
                myCommand.Dispose();
            }
            myCommand = FillCommand( _Framework.CreateDBCommand() );
            return myCommand;
        }

        private IDbCommand FillCommand( IDbCommand command )
        {
            command.CommandText = _CommandText;
            foreach( ORMDBParameter p in _Parameters )
            {
                IDbDataParameter parameter = command.CreateParameter();
                // The name is copied as it stands and parameters go in list order, which is what
                // binds them on providers that match parameters by position.
                parameter.ParameterName = p.ParameterName;
                // Providers need DBNull.Value for SQL NULL, so a null value becomes DBNull;
                // DataSourceTests sets ShipVia to null and reads DBNull back.
                parameter.Value = p.Value == null ? DBNull.Value : p.Value;
                command.Parameters.Add( parameter );
            }
            return command;
        }

        /// <summary>
        /// 在指定的连接上创建包含命令文本和参数的命令，调用者负责释放
        /// </summary>
        public IDbCommand CreateCommand( IDbConnection connection )
        {
            // Runs no event and does not touch myCommand, so Dispose does not release this
            // command.
            return FillCommand( connection.CreateCommand() );
        }

        /// <summary>
        /// Returns null when a listener cancels.
        /// </summary>
        public IDataReader ExecuteReader( CommandBehavior behavior )
        {
            // Reads and scalars raise Read and ExecuteNonQuery raises Modified; a cancel returns
            // null, null or 0 without opening a command.
            if( CheckUserCancel( ORMEventStyle.Read ) )
            {
                return null;
            }
            return PrepareCommand().ExecuteReader( behavior );
        }

        public object ExecuteScalar()
        {
            if( CheckUserCancel( ORMEventStyle.Read ) )
            {
                return null;
            }
            return PrepareCommand().ExecuteScalar();
        }

        public int ExecuteNonQuery()
        {
            if( CheckUserCancel( ORMEventStyle.Modified ) )
            {
                return 0;
            }
            return PrepareCommand().ExecuteNonQuery();
        }

        /// <summary>
        /// 输出命令信息到调试输出
        /// </summary>
        public void DebugPrint( string name )
        {
            System.Diagnostics.Debug.WriteLine( name + ":" + _CommandText );
            foreach( ORMDBParameter p in _Parameters )
            {
                System.Diagnostics.Debug.WriteLine( "  " + p.ParameterName + "=" + p.Value );
            }
        }

        /// <summary>
        /// 添加参数占位符，除Macro样式外同时将值添加为命令参数
        /// </summary>
        public static void AppendParameterSQL( StringBuilder sql , string name , object value , ParameterStyle style , ORMDBCommand command )
        {
            DataSourceUtil.AppendParameterSQL( sql , name , value , style );
            // Macro style has already written the value into the text, so it is not added as a
            // parameter as well.
            if( style != ParameterStyle.Macro )
            {
                command.Parameters.AddParameter( name , value );
            }
        }

        /// <summary>
        /// Gives "FieldName Method placeholder" per condition joined by And; a null or empty list
        /// gives empty text.
        /// </summary>
        public static string BuildConditionSQL( QueryConditionList conditions , ParameterStyle style , ORMDBCommand command )
        {
            StringBuilder sql = new StringBuilder();
            if( conditions != null )
            {
                foreach( QueryCondition condition in conditions )
                {
                    // " And " goes only between conditions. For example, FieldName City, Method =,
                    // Name City in the default style gives "City = @City", and a second condition
                    // is appended after " And ".
                    if( sql.Length > 0 )
                    {
                        sql.Append( " And " );
                    }
                    sql.Append( condition.FieldName + " " + condition.Method + " " );
                    AppendParameterSQL( sql , condition.Name , condition.Value , style , command );
                }
            }
            return sql.ToString();
        }

        /// <summary>
        /// Releases only the last prepared provider command; the engine and its connection are left
        /// alone, and calling Dispose twice is harmless.
        /// </summary>
        public void Dispose()
        {
            if( myCommand != null )
            {
                myCommand.Dispose();
                myCommand = null;
            }
        }
    }
}
