/*
 * Writes a parameter placeholder into SQL text in the form the chosen ParameterStyle asks for, or
 * in Macro style writes the value itself as a literal. It also dumps a provider command's text and
 * parameters to the debug output.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using PellaZo.ORM;

namespace PellaZo.DataSourceDom
{
    /// <summary>
    /// 数据源操作的帮助方法
    /// </summary>
    public class DataSourceUtil
    {
        /// <summary>
        /// 添加参数占位符。Macro 样式把值直接写入文本，字符串加引号并双写其中的引号。
        /// </summary>
        public static void AppendParameterSQL( StringBuilder sql , string name , object value , ParameterStyle style )
        {
            switch( style )
            {
                // OracleStyle writes a colon prefix, so name CustomerID becomes ":CustomerID".
                case ParameterStyle.OracleStyle:
                    sql.Append( ":" + name );
                    break;
                // Anonymous writes a bare "?" with no name, so parameters bind purely by the order
                // in which they are added.
                case ParameterStyle.Anonymous:
                    sql.Append( "?" );
                    break;
                case ParameterStyle.Macro:
                    if( value == null || DBNull.Value.Equals( value ) )
                    {
                        sql.Append( "null" );
                    }
                    else if( value.GetType().IsPrimitive || value is decimal )
                    {
                        sql.Append( Convert.ToString( value , CultureInfo.InvariantCulture ) );
                    }
                    else
                    {
                        // Everything else is quoted, and inner quotes are doubled, so It's 1
                        // becomes 'It''s 1', as in DataSourceTests.
                        sql.Append( "'" + Convert.ToString( value , CultureInfo.InvariantCulture ).Replace( "'" , "''" ) + "'" );
                    }
                    break;
                // Any other style, including the default, uses an @ prefix, for example
                // "@CustomerID".
                default:
                    sql.Append( "@" + name );
                    break;
            }
        }

        /// <summary>
        /// 输出命令信息到调试输出
        /// </summary>
        public static void DebugPrintCommandInfo( string title , IDbCommand command )
        {
            System.Diagnostics.Debug.WriteLine( title + ":" + command.CommandText );
            foreach( IDataParameter p in command.Parameters )
            {
                System.Diagnostics.Debug.WriteLine( "  " + p.ParameterName + "=" + p.Value );
            }
        }
    }
}
