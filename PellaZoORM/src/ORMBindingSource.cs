/*
 * A Windows Forms BindingSource that holds instances of one ORM type. It type-checks added items,
 * creates new items through the engine, and sorts in place. When LogItemChange is on, it records
 * an Added, Modified or Deleted state for each instance in myRecordStates and raises Changed.
 * Update later replays those states as Insert, Delete or Update calls on the engine and then
 * empties the log. Framework and ORMType must be set before items are added or created, and
 * logging should be switched on only after the initial fill so that loaded rows are not recorded
 * as Added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using System.Collections;
using PellaZo.ORM.DOM;

namespace PellaZo.ORM
{
    public class ORMBindingSource : BindingSource
    {

        private ORMEngine _Framework = null;
        private ORMTypeInfo _ORMType = null;
        /// <summary>
        /// Holds the per-type mapping helper. It stays null unless it is obtained from an engine or
        /// set directly, and CompareItem falls back to PropertyDescriptor when it is null.
        /// </summary>
        private ORMTypeMappingHelper _Helper = null;
        /// <summary>
        /// Off by default, so nothing is recorded until a caller turns it on.
        /// </summary>
        private bool _LogItemChange = false;
        /// <summary>
        /// Holds pending changes keyed by the instance itself, using its Equals and GetHashCode.
        /// Instances with no entry are unchanged.
        /// </summary>
        Dictionary<object, System.Data.DataRowState> myRecordStates = new Dictionary<object, System.Data.DataRowState>();

        public ORMBindingSource() { }

        /// <summary>
        /// The helper is fetched only when an engine is given. Otherwise it stays null until the
        /// Helper property is set.
        /// </summary>
        public ORMBindingSource(ORMEngine work, ORMTypeInfo type)
        {
            _Framework = work;
            _ORMType = type;
            if (work != null)
            {
                _Helper = work.GetHelper(type);

            }
        }

        /// <summary>
        /// Instances go through Add and so are type-checked. LogItemChange is still false at this
        /// point, so they are not recorded as Added.
        /// </summary>
        public ORMBindingSource(ORMEngine work, ORMTypeInfo type, IEnumerable instances)
        {
            _Framework = work;
            _ORMType = type;
            if (work != null)
            {
                _Helper = work.GetHelper(type);
            }
            if (instances != null)
            {
                foreach (object instance in instances)
                {
                    this.Add(instance);
                }
            }

        }
        /// <summary>
        /// 底层框架引用
        /// </summary>
        public ORMEngine Framework
        {
            get { return _Framework; }
            set { _Framework = value; }
        }
        /// <summary>
        /// 当前类型映射信息
        /// </summary>
        public ORMTypeInfo ORMType
        {
            get { return _ORMType; }
            set { _ORMType = value; }
        }
        /// <summary>
        /// 当前类型映射助手
        /// </summary>
        public ORMTypeMappingHelper Helper
        {
            get { return _Helper; }
            set { _Helper = value; }
        }
        /// <summary>
        /// 检查框架是否合格
        /// </summary>
        private void CheckORMType(bool checkFramework)
        {
            if (this._ORMType == null)
            {
                throw new System.InvalidOperationException("ORMType is null");
            }
            if (checkFramework)
            {
                if (this._Framework == null)
                {
                    throw new System.InvalidOperationException("Framework is null");
                }
            }
        }

        /// <summary>
        /// 是否记录数据变化
        /// </summary>
        public bool LogItemChange
        {
            get { return this._LogItemChange; }
            set { this._LogItemChange = value; }
        }

        public override int Add(object value)
        {
            this.CheckORMType(false);
            ORMType.CheckInstanceType(value, true);
            return base.Add(value);
        }
        /// <summary>
        /// Each item is checked and then added through base.Add, so a wrong item partway through
        /// stops the loop and leaves the earlier items added.
        /// </summary>
        public void AddRange(IEnumerable items)
        {
            this.CheckORMType(false);
            foreach (object item in items)
            {
                ORMType.CheckInstanceType(item, true);
                base.Add(item);
            }
        }
        protected override void OnAddingNew(AddingNewEventArgs e)
        {
            base.OnAddingNew(e);
            // An instance is created only when no AddingNew handler supplied one. The engine
            // connection is opened and an ID is generated for the new instance before it is handed
            // to the list.
            if (e.NewObject == null)
            {
                this.CheckORMType(true);
                Framework.OpenConnection();
                ORMTypeMappingHelper helper = Framework.GetHelper(ORMType);

                object instance = helper.CreateInstance();

                Framework.GenerateInstaceID(instance);
                e.NewObject = instance;

            }
        }



        /// <summary>
        /// Sorts in place with a bubble sort. The sort descriptions are tried in order until one
        /// gives a non-zero result, so later ones only break ties. For example, with descriptions
        /// Name then Age, two rows with equal Name are ordered by Age.
        /// </summary>
        public  override void ApplySort (ListSortDescriptionCollection  sorts)
        {
            bool logItemChange = this.LogItemChange;
            // Swaps during the sort change no item, so they are not logged as changes.
            this.LogItemChange = false;
            try
            {
                int count = this.Count;
                for (int i = 0; i < count; i++)
                {
                    for (int x = count - 1; x > i; x--)
                    {
                        object before = this[x - 1];
                        object current = this[x];
                        foreach (ListSortDescription item in sorts)
                        {
                            int result = this.CompareItem(before, current, item.PropertyDescriptor, item.SortDirection);
                            if (result > 0)
                            {
                                this[x - 1] = current;
                                this[x] = before;
                                break;
                            }
                            else if (result < 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                this.LogItemChange = logItemChange;
            }

        }
        /// <summary>
        /// Uses the same in-place bubble sort with a single key. Only pairs that compare greater
        /// are swapped, so items that compare equal keep their relative order.
        /// </summary>
        public override void ApplySort(PropertyDescriptor property, ListSortDirection sort)
        {
            bool logItemChange = this.LogItemChange;
            // Swaps during the sort change no item, so they are not logged as changes.
            this.LogItemChange = false;
            try
            {
                int count = this.Count;
                for (int i = 0; i < count; i++)
                {
                    for (int x = count - 1; x > i; x--)
                    {
                        object before = this[x - 1];
                        object current = this[x];
                        int result = this.CompareItem(before, current, property, sort);
                        if (result > 0)
                        {
                            this[x - 1] = current;
                            this[x] = before;
                        }

                    }
                }
            }
            finally
            {
                this.LogItemChange = logItemChange;
            }
        }
        /// <summary>
        /// Values are read through the mapping helper when one is present, and otherwise through
        /// the PropertyDescriptor.
        /// </summary>
        protected virtual int CompareItem(object item1, object item2, PropertyDescriptor property, ListSortDirection sort)
        {
            object value1 = null;
            object value2 = null;
            if (this._Helper == null)
            {
                value1 = property.GetValue(item1);
                value2 = property.GetValue(item2);
            }
            else
            {
                value1 = _Helper.GetPropertyValue(item1, property.Name);
                value2 = _Helper.GetPropertyValue(item2, property.Name);
            }
            int result = 0;
            // A null or non-comparable first value gives 0, so such pairs count as equal and are
            // never swapped.
            if (value1 is System.IComparable)
            {
                result = ((System.IComparable)value1).CompareTo(value2);
            }
            if (sort == ListSortDirection.Descending)
            {
                // Descending negates the result. For example, comparing 3 with 5 gives a negative
                // result, which becomes positive, so the two are swapped.
                result = -result;
            }
            return result;
        }

        #region 底层更新(basic update)
        private EventHandler _ChangedHandler = null;
        /// <summary>
        /// Add and remove are synchronized on the instance. Changed is raised after every state
        /// that is recorded.
        /// </summary>
        public event EventHandler Changed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _ChangedHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _ChangedHandler -= value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool Modified
        {
            get
            {
                // True while any recorded state is still waiting for Update.
                return (this.myRecordStates.Count > 0);
            }
        }

        /// <summary>
        /// Sets the record state.
        /// </summary>
        /// <param name="state">The state.</param>
        public bool SetRecordState(object instance, System.Data.DataRowState state)
        {
            if (Contains(instance))
            {
                // An instance already recorded as Added keeps that state, because it still has to
                // be inserted. Changed is raised anyway.
                if (myRecordStates.ContainsKey(instance) && myRecordStates[instance] == DataRowState.Added)
                {
                    if (_ChangedHandler != null)
                    {
                        _ChangedHandler(this, System.EventArgs.Empty);
                    }
                }
                else
                {
                    myRecordStates[instance] = state;
                    if (_ChangedHandler != null)
                    {
                        _ChangedHandler(this, System.EventArgs.Empty);
                    }
                }
                return true;
            }
            // Returns false without recording anything when the instance is not in the list.
            return false;
        }


        public override void Remove(object value)
        {
            // The removal is logged before base.Remove, while the item is still part of the list.
            if (LogItemChange)
            {
                this.LogRemoveInstance(value);
            }
            base.Remove(value);
        }

        public override void RemoveAt(int index)
        {
            if (LogItemChange)
            {
                // The item is read before the removal, because the index no longer refers to it
                // afterwards.
                object item = List[index];
                this.LogRemoveInstance(item);
            }
            base.RemoveAt(index);
        }
        private void LogRemoveInstance(object instance)
        {
            if (myRecordStates.ContainsKey(instance))
            {
                System.Data.DataRowState state = myRecordStates[instance];

                // For example, an item added and then removed before Update loses its entry and is
                // never sent to the database. An item that was loaded or modified becomes Deleted
                // instead.
                if (state == DataRowState.Added)//状态为新增并且该记录存在，表示可以丢弃该更新
                {
                    myRecordStates.Remove(instance);
                }
                else
                {
                    myRecordStates[instance] = System.Data.DataRowState.Deleted;
                }
            }
            else
            {
                myRecordStates[instance] = System.Data.DataRowState.Deleted;
            }
            if (_ChangedHandler != null)
            {
                _ChangedHandler(this, System.EventArgs.Empty);
            }

        }
        protected override void OnListChanged(ListChangedEventArgs e)
        {

            if (this.LogItemChange)
            {
                switch (e.ListChangedType)
                {
                    case (ListChangedType.ItemAdded):
                        //记录新增
                        myRecordStates[List[e.NewIndex]] = System.Data.DataRowState.Added;
                        if (_ChangedHandler != null)
                        {
                            _ChangedHandler(this, System.EventArgs.Empty);
                        }
                        break;
                    case (ListChangedType.ItemChanged):
                        //List索引切换时的记录项
                        object instance = List[e.NewIndex];
                        // A Modified state is written only when the instance has no state yet, so
                        // Added or Deleted entries are not downgraded.
                        if (!myRecordStates.ContainsKey(instance))
                        {
                            myRecordStates[instance] = System.Data.DataRowState.Modified;
                        }
                        if (_ChangedHandler != null)
                        {
                            _ChangedHandler(this, System.EventArgs.Empty);
                        }
                        break;

                }
            }
            // The state is recorded before the base call raises ListChanged, so ListChanged
            // listeners already see the updated Modified value.
            base.OnListChanged(e);

        }

        public int Update()
        {
            int result = 0;
            // Opens the connection and replays each pending state as one engine call, summing the
            // counts the calls return. Entries in any other state are skipped.
            if (myRecordStates.Count > 0)
            {
                Framework.OpenConnection();
                foreach (object key in myRecordStates.Keys)
                {
                    System.Data.DataRowState state = myRecordStates[key];
                    if (state == System.Data.DataRowState.Added)
                    {
                        result += Framework.Insert(key);
                    }
                    else if (state == System.Data.DataRowState.Deleted)
                    {
                        result += Framework.Delete(key);
                    }
                    else if (state == System.Data.DataRowState.Modified)
                    {
                        result += Framework.Update(key);
                    }

                }
                // The log is cleared only after every call has returned. An exception leaves all
                // states in place for a later retry.
                myRecordStates.Clear();
            }
            return result;
        }

        #endregion










        protected override void Dispose(bool disposing)
        {
            if (_ChangedHandler != null)
            {

                // Dropping the handlers releases the subscribers before the base BindingSource is
                // disposed.
                _ChangedHandler = null;
            }
            base.Dispose(disposing);
        }
    }
}
