/*
 * Holds a command's parameters as name and value pairs. ORMDBCommand copies them into provider
 * parameters in the order they were added.
 */
using System;
using System.Collections;

namespace PellaZo.ORM
{
    /// <summary>
    /// 命令参数
    /// </summary>
    public class ORMDBParameter
    {
        private string _ParameterName = null;
        private object _Value = null;

        public ORMDBParameter()
        {
        }

        public string ParameterName
        {
            get { return _ParameterName; }
            set { _ParameterName = value; }
        }

        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
    }

    /// <summary>
    /// 命令参数列表，参数按添加顺序排列
    /// </summary>
    public class ORMDBParameterList : CollectionBase
    {
        public ORMDBParameterList()
        {
        }

        public int Add( ORMDBParameter item )
        {
            return List.Add( item );
        }

        /// <summary>
        /// Builds and appends the parameter in one step and returns it for further changes;
        /// duplicate names are not checked and both are kept.
        /// </summary>
        public ORMDBParameter AddParameter( string name , object value )
        {
            ORMDBParameter p = new ORMDBParameter();
            p.ParameterName = name;
            p.Value = value;
            List.Add( p );
            return p;
        }
    }
}
