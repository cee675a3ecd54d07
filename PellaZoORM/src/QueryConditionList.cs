/*
 * Stores QueryCondition objects in a non-generic CollectionBase and gives access by position or by
 * condition name. It also offers a helper that builds and appends a condition from a field, a
 * method and a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;




namespace PellaZo.ORM
{
    [Serializable]
    [DebuggerDisplay("QueryConditionList Count={ Count }")]
    [DebuggerTypeProxy(typeof(ORMDebugView))]
    public class QueryConditionList : CollectionBase
    {
        public QueryConditionList()
        {
        }

        public QueryCondition this[int index]
        {
            get { return (QueryCondition)List[index]; }
        }

        /// <summary>
        /// Performs a linear search that returns the first condition whose Name matches, ignoring
        /// case, or null when none does. With duplicate names, only the earliest one can be
        /// reached.
        /// </summary>
        public QueryCondition this[string name]
        {
            get
            {
                foreach (QueryCondition con in this)
                {
                    if (string.Compare(con.Name, name, true) == 0)
                        return con;
                }
                return null;
            }
        }

        public int Add(QueryCondition item)
        {
            return List.Add(item);
        }

        /// <summary>
        /// The new condition keeps its generated default name and is returned, so the caller can
        /// adjust it or later remove it.
        /// </summary>
        public QueryCondition AddCondition(string fieldName, string method, object Value)
        {
            QueryCondition con = new QueryCondition();
            con.FieldName = fieldName;
            con.Method = method;
            con.Value = Value;
            List.Add(con);
            return con;
        }

        public void Remove(QueryCondition item)
        {
            List.Remove(item);
        }
    }
}
