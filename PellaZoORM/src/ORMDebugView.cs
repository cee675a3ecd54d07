/*
 * Gives the debugger a flattened view of an object. A collection is copied into an array, and
 * because Items is marked RootHidden the debugger shows those elements directly instead of an
 * Items node. Any other object is shown as it is.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PellaZo.ORM
{
    /// <summary>
    /// 调试显示辅助类。
    /// </summary>
    public class ORMDebugView
    {
        private object myInstance = null;

        /// <summary>
        /// 创建实例。
        /// </summary>
        /// <param name="instance">需要调试显示的对象。</param>
        public ORMDebugView( object instance )
        {
            if( instance == null )
                throw new ArgumentNullException( "instance" );
            myInstance = instance;
        }

        /// <summary>
        /// 获取要显示在调试模式下的对象集合。
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.RootHidden )]
        public object Items
        {
            get
            {
                if( myInstance is System.Collections.IEnumerable )
                {
                    // The array is sized from Count and filled in enumeration order.
                    System.Collections.ICollection col = (System.Collections.ICollection)myInstance;
                    object[] list = new object[col.Count];
                    int i = 0;
                    foreach( object o in col )
                    {
                        list[i] = o;
                        i++;
                    }
                    return list;
                }
                else
                    return myInstance;
            }
        } // Items
    }

}
