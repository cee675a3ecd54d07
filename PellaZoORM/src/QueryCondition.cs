/*
 * Describes one query filter as a field name, a method string and a value, plus a name that
 * identifies the condition within a list.
 */
using System;

using PellaZo.Common;

namespace PellaZo.ORM
{
    [Serializable]
    public class QueryCondition
    {
        /// <summary>
        /// Shared by all instances to give each new condition a default name: the first gets
        /// Condition0, the next Condition1, and so on.
        /// </summary>
        private static volatile int InstanceCounter = 0;

        public string Name
        {
            get { return this._Name; }
            set { this._Name = value; }
        }

        /// <summary>
        /// The name of the field to be queried with
        /// </summary>
        public string FieldName
        {
            get { return this._FieldName; }
            set { this._FieldName = value; }
        }

        /// <summary>
        /// The method for query
        /// </summary>
        public string Method
        {
            get { return this._Method; }
            set { this._Method = value; }
        }

        /// <summary>
        /// Value for query
        /// </summary>
        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        #region Overrides

        /// <summary>
        /// Value is joined in as text, so with a null value the string ends in a trailing space, as
        /// in "Condition:Age = ".
        /// </summary>
        public override string ToString()
        {
            return "Condition:"
                + FieldName
                + " "
                + Method
                + " "
                + Value;
        }
        /// <summary>
        /// This initializer runs once per constructed instance, reading and then advancing the
        /// shared counter.
        /// </summary>
        private string _Name = "Condition" + InstanceCounter++;
        private string _FieldName = null;
        private string _Method = "=";
        private object _Value = null;
        #endregion

    }//end QueryCondition
}
