/*
 * Maps registered .NET types to database tables. It compiles a per-type mapping helper at run
 * time, then uses those helpers to build SQL, read rows into objects, follow relation properties
 * and write changes back. Each public read or write creates an ORMContext around an ORMDBCommand
 * and stores it in a per-thread slot while the work runs, so helpers and overridable hooks can
 * reach it through CurrentContext. Loaded objects are cached by key, both in the engine-wide
 * Buffer and in each context's own buffer, so a key read twice yields the same object. Related
 * objects are loaded only after the main reader is closed, and they reuse the same command.
 */
namespace PellaZo.ORM
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using PellaZo.ORM.DOM;
    using PellaZo.Script;

    public class ORMEngine : IDisposable
    {
        public static ORMEngine LocalInstance
        {
            get
            {
                // The engine most recently built with the parameterless constructor on the calling
                // thread. Engines built with the connection constructor never register here, and
                // Dispose clears the slot only on the disposing thread.
                return (Thread.GetData(myDataStoreSlot) as ORMEngine);
            }
        }

        public static ORMEngine MyGlobalInstance
        {
            get
            {
                // Created during static initialisation, so the thread that first touches the class
                // also gets it as its LocalInstance.
                return myGlobalInstance;
            }
        }

        /// <summary>
        /// Each public operation sets this before it runs and resets it to null when it finishes.
        /// Code called in between, such as generated helpers or BeforeExecuteCommand overrides,
        /// reads it through CurrentContext.
        /// </summary>
        internal static void SetCurrentContext(ORMContext context)
        {
            Thread.SetData(myContextSlot, context);
        }
        
        public static ORMContext CurrentContext
        {
            get
            {
                // Null on any thread where no operation is running. The value belongs to the
                // thread, so parallel operations on other threads do not see each other's context.
                return (Thread.GetData(myContextSlot) as ORMContext);
            }
        }

        private string _Name = "StandardORM";
        private ORMProjectInfo _Project = new ORMProjectInfo();
        /// <summary>
        /// Filled lazily by GetHelper and BuildHelpers, or directly by SetHelper. Reads and writes
        /// made through GetHelper and BuildHelpers happen under a lock on this dictionary.
        /// </summary>
        private Dictionary<ORMTypeInfo, ORMTypeMappingHelper> myMappingHelpers = new Dictionary<ORMTypeInfo, ORMTypeMappingHelper>();
        /// <summary>
        /// Engine-wide instance cache keyed by type and key value. Config.BufferLevel and
        /// ORMTypeInfo.Buffered decide whether row reads use it, but ReadInstance and one-to-one
        /// loading always consult it.
        /// </summary>
        private ORMInstanceBuffer _Buffer = new ORMInstanceBuffer();
        private ORMConfig _Config = new ORMConfig();
        private ORMEventSender _EventSender = new ORMEventSender();
        /// <summary>
        /// Supplies the connection, its open and close state, and command creation to every
        /// operation.
        /// </summary>
        private ORMDataBase _DataBase = new ORMDataBase();

        public ORMEngine()
        {
            // The static slot must already exist when this runs. Static fields initialise in
            // textual order, so myDataStoreSlot has to stay declared before myGlobalInstance,
            // which calls this constructor.
            Thread.SetData(myDataStoreSlot, this);
        }

        public ORMEngine(System.Data.IDbConnection connection)
        {
            // Unlike the parameterless constructor, this one does not register the engine as the
            // thread's LocalInstance.
            _DataBase.Connection = connection;
        }

        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }

        public ORMProjectInfo Project
        {
            get
            {
                return this._Project;
            }
            set
            {
                this._Project = value;
            }
        }

        /// <summary>
        /// Returns the C# text that BuildHelpers would compile for one type, without compiling it
        /// and with no namespace. It throws NotSupportedException when the type is not registered
        /// in Project.Types.
        /// </summary>
        public string GenerateHelperSourceCode(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            ORMTypeInfo info = this.Project.Types[type];
            if (info == null)
            {
                throw new NotSupportedException(type.FullName);
            }
            ORMContext context = new ORMContext(this);
            return CodeGenerator.GenerateClassCode(context, info, null);
        }

        /// <summary>
        /// The first request for any type not yet in the cache triggers a single compilation
        /// covering every registered type still missing. Later requests for those types then become
        /// plain lookups.
        /// </summary>
        public ORMTypeMappingHelper GetHelper(ORMTypeInfo info)
        {
            lock (this.myMappingHelpers)
            {
                if (this.myMappingHelpers.ContainsKey(info))
                {
                    return this.myMappingHelpers[info];
                }
                // If compilation failed and Config.ThrowDynamicCompilerError is false, no helper
                // was stored, so the indexer on the next line throws KeyNotFoundException.
                this.BuildHelpers();
                return this.myMappingHelpers[info];
            }
        }

        /// <summary>
        /// Generates source for every registered type that has no helper yet, compiles it once in
        /// memory, and creates and registers one helper per type from the result. Types added to
        /// the project later are picked up the next time GetHelper misses.
        /// </summary>
        private void BuildHelpers()
        {
            ArrayList list = new ArrayList();
            foreach (ORMTypeInfo info in this.Project.Types)
            {
                if (!this.myMappingHelpers.ContainsKey(info))
                {
                    list.Add(info);
                }
            }
            if (list.Count > 0)
            {
                DynamicCompiler compiler = new DynamicCompiler();
                compiler.Language = CompilerLanguage.CSharp;
                compiler.ReferenceAssemblies.Add("System.dll");
                compiler.ReferenceAssemblies.Add("System.Data.dll");
                compiler.ReferenceAssemblies.Add("System.Xml.dll");
                List<Type> referenceTypes = new List<Type>();
                // A fresh GUID in "N" form makes each compilation's namespace unique. It is also
                // the filter used below to pick out the generated types from the compiled
                // assembly.
                string nameSpace = "NS" + Guid.NewGuid().ToString("N");
                ORMContext context = new ORMContext(this);
                compiler.SourceCode = CodeGenerator.GenerateClassesCode(context, (ORMTypeInfo[]) list.ToArray(typeof(ORMTypeInfo)), nameSpace, referenceTypes);
                // GetType() is the runtime type, so a subclass of ORMEngine living in another
                // assembly is referenced too.
                referenceTypes.Add(this.GetType());
                referenceTypes.Add(typeof(ORMEngine));
                // The generator fills referenceTypes with the types the generated code refers to.
                // Each distinct assembly file is added to the compiler once.
                foreach (Type type in referenceTypes)
                {
                    string location = type.Assembly.Location;
                    if (!compiler.ReferenceAssemblies.Contains(location))
                    {
                        compiler.ReferenceAssemblies.Add(location);
                    }
                }
                // After a successful compile, each type in the generated namespace is matched by
                // name to the ORMTypeInfo it was generated for. For example, a type whose
                // ToTypeNameCode is "Customer" matches "CustomerORMTypeMappingHelper".
                if (compiler.Compile())
                {
                    foreach (Type compiledType in compiler.ResultAssembly.GetTypes())
                    {
                        if (compiledType.Namespace == nameSpace)
                        {
                            foreach (ORMTypeInfo current in list)
                            {
                                string helperName = CodeGenerator.ToTypeNameCode(current.InstanceType, false) + "ORMTypeMappingHelper";
                                if (compiledType.Name == helperName)
                                {
                                    ORMTypeMappingHelper helper = (ORMTypeMappingHelper) Activator.CreateInstance(compiledType);
                                    // The compiled helper needs its owning engine and its mapping
                                    // description before use; both are assigned here rather than
                                    // passed through a constructor.
                                    helper.Framework = this;
                                    helper.ORMType = current;
                                    this.myMappingHelpers[current] = helper;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The full source annotated with compiler errors goes to the debug output
                    // whether or not the error is rethrown.
                    System.Diagnostics.Debug.WriteLine(compiler.SourceCodeWithCompilerErrorMessage);
                    string message = string.Format(ORMStrings.DynamicCompilerError_Message, compiler.CompilerErrorMessage);
                    if (this.Config.ThrowDynamicCompilerError)
                    {
                        throw new Exception(message);
                    }
                }
            }
        }

        /// <summary>
        /// Installs a hand-written or precompiled helper for a registered type. After this call,
        /// GetHelper returns it without compiling anything for that type.
        /// </summary>
        public void SetHelper(Type type, ORMTypeMappingHelper helper)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (helper == null)
            {
                throw new ArgumentNullException("helper");
            }
            ORMTypeInfo ormType = this.Project.Types[type];
            if (ormType == null)
            {
                throw new NotSupportedException(type.FullName);
            }
            helper.ORMType = ormType;
            this.myMappingHelpers[ormType] = helper;
        }

        /// <summary>
        /// Resolves the ORMTypeInfo first, so an unregistered type fails with NotSupportedException
        /// instead of reaching the helper cache.
        /// </summary>
        public ORMTypeMappingHelper GetHelper(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            ORMTypeInfo info = this.Project.Types[type];
            if (info == null)
            {
                throw new NotSupportedException(type.FullName);
            }
            return this.GetHelper(info);
        }

        public ORMInstanceBuffer Buffer
        {
            get
            {
                return this._Buffer;
            }
        }

        public ORMConfig Config
        {
            get
            {
                // Assigning null is allowed; the next read replaces it with a default ORMConfig.
                if (this._Config == null)
                {
                    this._Config = new ORMConfig();
                }
                return this._Config;
            }
            set
            {
                this._Config = value;
            }
        }

        public ORMEventSender EventSender
        {
            get
            {
                return this._EventSender;
            }
            set
            {
                this._EventSender = value;
            }
        }

        public ORMTypeInfo AddType(Type instanceType)
        {
            return this.Project.AddType(instanceType);
        }

        public ORMDataBase DataBase 
        {
            get
            {
                return this._DataBase;
            }
            set
            {
                this._DataBase = value;
            }
        }

        private ORMEventHandler _CloseConnectionEvent = null;

        public event ORMEventHandler CloseConnectionEvent
        {
            // Synchronized makes add and remove lock on this engine instance, so subscriptions
            // from several threads do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._CloseConnectionEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._CloseConnectionEvent -= value;
            }
        }

        /// <summary>
        /// Closes the database first, then notifies subscribers with an ORMEventArgs of style
        /// CloseConnection.
        /// </summary>
        public virtual void CloseConnection()
        {
            this.DataBase.Close();
            if (this._CloseConnectionEvent != null)
            {
                ORMEventArgs e = new ORMEventArgs(this, ORMEventStyle.CloseConnection);
                this._CloseConnectionEvent(this, e);
            }
        }


        private ORMEventHandler _OpenConnectionEvent = null;

        public event ORMEventHandler OpenConnectionEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OpenConnectionEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OpenConnectionEvent -= value;
            }
        }

        /// <summary>
        /// Subscribers run before the connection is opened. They may set Cancel to stop the open
        /// and get false back, or put an IDbConnection in Result to replace the current connection.
        /// With no subscribers, the existing connection is simply opened.
        /// </summary>
        public virtual bool OpenConnection()
        {
            if (this._OpenConnectionEvent != null)
            {
                ORMEventArgs args = new ORMEventArgs(this, ORMEventStyle.OpenConnection);
                this._OpenConnectionEvent(this, args);
                if (args.Cancel)
                {
                    return false;
                }
                // Any other Result value, including null, leaves the current connection in place.
                if (args.Result is IDbConnection)
                {
                    this.DataBase.Connection = (IDbConnection)args.Result;
                }
            }
            this.DataBase.Open();
            return true;
        }

        /// <summary>
        /// Opens the connection on demand. If a handler cancelled the open, or it otherwise left
        /// the database closed, the call fails with InvalidOperationException.
        /// </summary>
        private void CheckConnection()
        {
            if (!this.DataBase.IsOpen)
            {
                OpenConnection();
                if (!this.DataBase.IsOpen)
                {
                    throw new InvalidOperationException("No connection");
                }
            }
        }

        /// <summary>
        /// Ensures an open connection before creating the command, so callers receive a command
        /// bound to a live connection.
        /// </summary>
        public IDbCommand CreateDBCommand()
        {
            this.CheckConnection();
            return this.DataBase.CreateCommand();
        }

        /// <summary>
        /// The slot name is a new GUID, so allocating it cannot clash with a named slot that
        /// already exists in the process.
        /// </summary>
        private static LocalDataStoreSlot myDataStoreSlot = Thread.AllocateNamedDataSlot(Guid.NewGuid().ToString());
        private static ORMEngine myGlobalInstance = new ORMEngine();
        /// <summary>
        /// Next key per table, keyed by the trimmed, lower-cased table name.
        /// </summary>
        private Dictionary<string, int> myIncreaseIDs = new Dictionary<string, int>();
        /// <summary>
        /// Only the first call for a table queries the database, for "Max(key) + 1". Later calls
        /// increment the cached value in memory. For example, a table whose largest key is 41 gives
        /// 42, then 43, 44 and so on, even if other code inserts rows meanwhile. Under the lock,
        /// two threads never get the same number. The context must already carry a Command.
        /// </summary>
        public int GenerateIncreaseID(ORMContext context, string tableName, string keyFieldName)
        {
            if ((tableName == null) || (tableName.Trim().Length == 0))
            {
                throw new ArgumentNullException("name");
            }
            lock (this.myIncreaseIDs)
            {
                // Normalising the name means " Orders " and "orders" share one counter.
                tableName = tableName.Trim().ToLower();
                if (this.myIncreaseIDs.ContainsKey(tableName))
                {
                    int id = this.myIncreaseIDs[tableName];
                    id++;
                    this.myIncreaseIDs[tableName] = id;
                    return id;
                }
                context.Command.CommandText = "Select Max( " + keyFieldName + " ) + 1 From " + tableName;
                context.Command.Parameters.Clear();
                this.BeforeExecuteCommand(context, context.Command);
                int firstID = 1;
                // An empty table makes Max return NULL, which arrives as DBNull, so numbering
                // starts at 1.
                object max = context.Command.ExecuteScalar();
                if ((max != null) && (!DBNull.Value.Equals(max)))
                {
                    firstID = Convert.ToInt32(max);
                }
                this.myIncreaseIDs[tableName] = firstID;
                return firstID;
            }
        }

        /// <summary>
        /// Wraps existing instances in a binding source tied to this engine and to the instance
        /// type's mapping. The instances are added in enumeration order.
        /// </summary>
        public ORMBindingSource CreateBindingSource(Type instanceType, IEnumerable instances)
        {
            ORMBindingSource source = new ORMBindingSource();
            source.Framework = this;
            source.ORMType = this.Project.Types[instanceType];
            foreach (object current in instances)
            {
                source.Add(current);
            }
            return source;
        }

        /// <summary>
        /// Uses the public parameterless constructor of the mapped type. Subclasses can override
        /// this to build instances some other way.
        /// </summary>
        public virtual object CreateInstance(ORMTypeInfo type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (type.InstanceType == null)
            {
                throw new InvalidOperationException("type.InstanceType is null");
            }
            return Activator.CreateInstance(type.InstanceType);
        }

        /// <summary>
        /// The hook run before every command this engine executes. By default it only prints the
        /// command when Config.DebugMode is on; overrides can inspect or change the command through
        /// the context.
        /// </summary>
        public virtual void BeforeExecuteCommand(ORMContext context, ORMDBCommand command)
        {
            if (this.Config.DebugMode)
            {
                command.DebugPrint(this.Name);
            }
        }

        /// <summary>
        /// Appends a Where clause built from the conditions to the helper's select text.
        /// BuildConditionSQL also adds the matching parameters to the command, in the style set by
        /// Config.ParameterStyle.
        /// </summary>
        public Array ReadInstances(QueryConditionList conditions, Type instanceType)
        {
            if (instanceType == null)
            {
                throw new ArgumentNullException("instanceType");
            }
            ORMTypeInfo info = this.Project.Types[instanceType];
            if (info == null)
            {
                throw new NotSupportedException(instanceType.FullName);
            }
            ORMTypeMappingHelper helper = this.GetHelper(info);
            if (helper == null)
            {
                throw new NotSupportedException(instanceType.FullName + " Helper");
            }
            using (ORMDBCommand command = new ORMDBCommand(this))
            {
                string commandText = helper.SelectCommandText;
                string conditionSQL = ORMDBCommand.BuildConditionSQL(conditions, this.Config.ParameterStyle, command);
                // When no condition yields SQL, the plain select runs and every row is read.
                if ((conditionSQL != null) && (conditionSQL.Length > 0))
                {
                    commandText = commandText + "\r\n Where " + conditionSQL;
                }
                command.CommandText = commandText;
                return this.ReadInstances(command, instanceType);
            }
        }

        /// <summary>
        /// Returns null, not an empty array, when commandText is null or blank. Otherwise it runs
        /// the caller's SQL and maps the rows to instanceType.
        /// </summary>
        public Array ReadInstances(string commandText, Type instanceType)
        {
            if (Util.HasContent(commandText))
            {
                using (ORMDBCommand command = new ORMDBCommand(this))
                {
                    command.CommandText = commandText;
                    return this.ReadInstances(command, instanceType);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one equality condition for each mapped property whose name appears in
        /// conditionPropertyNames, ignoring case. Each value comes from the helper's database-form
        /// value of that property on the instance.
        /// </summary>
        public QueryConditionList CreateConditions(ORMContext context, object instance, IEnumerable conditionPropertyNames)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            ORMTypeInfo info = this.Project.Types[instance.GetType()];
            if (info == null)
            {
                throw new NotSupportedException(instance.GetType().FullName);
            }
            ORMTypeMappingHelper helper = this.GetHelper(info);
            QueryConditionList list = new QueryConditionList();
            // The outer loop runs over the mapped properties, so conditions follow the mapping
            // order rather than the order of the names. The break stops a name listed twice from
            // adding the same property twice. Names that match no property are ignored.
            foreach (ORMPropertyInfo property in info.Properties)
            {
                foreach (string name in conditionPropertyNames)
                {
                    if (string.Compare(name, property.Name, true) == 0)
                    {
                        QueryCondition condition = new QueryCondition();
                        condition.FieldName = property.RuntimeDBFieldName;
                        condition.Name = property.Name;
                        condition.Value = helper.GetDBPropertyValue(context, instance, property.Name);
                        list.Add(condition);
                        break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Query by example: the listed properties of conditionInstance become Where conditions on
        /// the type's select. For example, a Customer object with City set, plus the name list
        /// {"City"}, reads every customer in that city.
        /// </summary>
        public Array ReadInstancesByCondition(object conditionInstance, IEnumerable conditionPropertyNames)
        {
            if (conditionInstance == null)
            {
                throw new ArgumentNullException("conditionInstance");
            }
            if (conditionPropertyNames == null)
            {
                throw new ArgumentNullException("conditionPropertyNames");
            }
            ORMTypeInfo info = this.Project.Types[conditionInstance.GetType()];
            if (info == null)
            {
                throw new NotSupportedException(conditionInstance.GetType().FullName);
            }
            ORMTypeMappingHelper helper = this.GetHelper(info);
            if (helper == null)
            {
                throw new NotSupportedException(conditionInstance.GetType().FullName + " Helper");
            }
            using (ORMDBCommand command = new ORMDBCommand(this))
            {
                string commandText = helper.SelectCommandText;
                // This context only serves to read the property values; the rows are read later
                // under the new context that ReadInstances creates.
                ORMContext context = new ORMContext(this);
                context.ParameterStyle = this.Config.ParameterStyle;
                QueryConditionList list = this.CreateConditions(context, conditionInstance, conditionPropertyNames);
                if ((list != null) && (list.Count > 0))
                {
                    string conditionSQL = ORMDBCommand.BuildConditionSQL(list, this.Config.ParameterStyle, command);
                    if ((conditionSQL != null) && (conditionSQL.Length > 0))
                    {
                        commandText = commandText + "\r\nWhere " + conditionSQL;
                    }
                }
                command.CommandText = commandText;
                return this.ReadInstances(command, conditionInstance.GetType());
            }
        }

        /// <summary>
        /// Reports whether a row with the given key exists, without loading it or using the
        /// buffers.
        /// </summary>
        public bool ExistInstance(Type instanceType, object keyValue)
        {
            if (instanceType == null)
            {
                throw new ArgumentNullException("instanceType");
            }
            ORMTypeInfo ormType = this.Project.Types[instanceType];
            if (ormType == null)
            {
                throw new InvalidOperationException("ORMTypeInfo is null");
            }
            if (ormType.KeyProperty == null)
            {
                throw new InvalidOperationException("KeyProperty is null");
            }
            using (ORMDBCommand command = new ORMDBCommand(this))
            {
                ORMContext context = new ORMContext(this);
                context.Command = command;
                ORMTypeMappingHelper helper = this.GetHelper(ormType);
                StringBuilder sql = new StringBuilder();
                // Selecting null keeps the result minimal; whether a row comes back is the whole
                // answer.
                sql.Append("Select null from " + ormType.TableName + " Where " + ormType.KeyProperty.RuntimeDBFieldName + " = ");
                ORMDBCommand.AppendParameterSQL(sql, ormType.KeyProperty.RuntimeDBFieldName, keyValue, this.Config.ParameterStyle, command);
                command.CommandText = sql.ToString();
                // If the command's UserCancel flag is set after the call, the method reports that
                // the key does not exist.
                IDataReader reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                if (command.UserCancel)
                {
                    return false;
                }
                bool exists = reader.Read();
                reader.Close();
                return exists;
            }
        }

        /// <summary>
        /// Returns the buffered object for this key if the engine buffer has one, without touching
        /// the database. Otherwise it reads at most one row, loads that object's relations, and
        /// returns null when no row matches or the command is cancelled.
        /// </summary>
        public object ReadInstance(Type instanceType, object keyValue)
        {
            if (instanceType == null)
            {
                throw new ArgumentNullException("instanceType");
            }
            ORMTypeInfo ormType = this.Project.Types[instanceType];
            if (ormType == null)
            {
                throw new InvalidOperationException("ORMTypeInfo is null");
            }
            if (ormType.KeyProperty == null)
            {
                throw new InvalidOperationException("KeyProperty is null");
            }
            // This lookup runs whatever Config.BufferLevel says, so an instance saved earlier by
            // any read is returned as it stands.
            object instance = this.Buffer.GetBufferedInstance(keyValue, instanceType);
            if (instance != null)
            {
                return instance;
            }
            using (ORMDBCommand command = new ORMDBCommand(this))
            {
                ORMContext context = new ORMContext(this);
                context.Command = command;
                SetCurrentContext(context);
                ORMTypeMappingHelper helper = this.GetHelper(ormType);
                StringBuilder sql = new StringBuilder();
                sql.Append(helper.SelectCommandText + " Where " + ormType.KeyProperty.RuntimeDBFieldName + " = ");
                ORMDBCommand.AppendParameterSQL(sql, ormType.KeyProperty.RuntimeDBFieldName, keyValue, this.Config.ParameterStyle, command);
                context.Command.CommandText = sql.ToString();
                this.BeforeExecuteCommand(context, context.Command);
                List<RelationPropertyValue> relationValues = new List<RelationPropertyValue>();
                IDataReader reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                if (command.UserCancel)
                {
                    SetCurrentContext(null);
                    return null;
                }
                // A limit of 1 stops after the first row. Relation loading waits until the reader
                // is closed because it reuses this same command.
                Array array = this.InnerReadInstances(context, reader, ormType, relationValues, 1);
                reader.Close();
                if ((array != null) && (array.Length > 0))
                {
                    instance = array.GetValue(0);
                    if ((relationValues != null) && (relationValues.Count > 0))
                    {
                        this.ReadRelationInstance(context, relationValues);
                    }
                }
                SetCurrentContext(null);
                return instance;
            }
        }

        /// <summary>
        /// Reads every row of the type's select without conditions. The type must be registered,
        /// because its helper supplies the SQL.
        /// </summary>
        public Array ReadAllInstances(Type instanceType)
        {
            if (instanceType == null)
            {
                throw new ArgumentNullException("instanceType");
            }
            ORMTypeInfo info = this.Project.Types[instanceType];
            using (ORMDBCommand command = new ORMDBCommand(this))
            {
                command.CommandText = this.GetHelper(info).SelectCommandText;
                return this.ReadInstances(command, instanceType);
            }
        }

        /// <summary>
        /// Common path for all multi-row reads: it wraps the prepared command in a new context,
        /// publishes the context on the thread, runs the hook, and clears the context afterwards.
        /// </summary>
        public Array ReadInstances(ORMDBCommand cmd, Type instanceType)
        {
            if (instanceType == null)
            {
                throw new ArgumentNullException("instanceType");
            }
            if (cmd == null)
            {
                throw new ArgumentNullException("cmd");
            }
            ORMContext context = new ORMContext(this);
            context.Command = cmd;
            SetCurrentContext(context);
            this.BeforeExecuteCommand(context, context.Command);
            Array array = this.InnerReadInstances(context, instanceType);
            SetCurrentContext(null);
            return array;
        }

        /// <summary>
        /// Returns null when the command was cancelled. Otherwise it returns every row, mapped with
        /// buffer reuse, and afterwards loads the relations gathered while filling them.
        /// </summary>
        private Array InnerReadInstances(ORMContext context, Type instanceType)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (instanceType == null)
            {
                throw new ArgumentNullException("instanceType");
            }
            ORMTypeInfo type = this.Project.Types[instanceType];
            if (type == null)
            {
                throw new NotSupportedException(instanceType.FullName);
            }
            IDataReader reader = context.Command.ExecuteReader(CommandBehavior.SingleResult);
            if (context.Command.UserCancel)
            {
                return null;
            }
            List<RelationPropertyValue> relationValues = new List<RelationPropertyValue>();
            Array array = this.InnerReadInstances(context, reader, type, relationValues, 0);
            // The reader must be closed before ReadRelationInstance, which executes new readers on
            // context.Command.
            reader.Close();
            if (relationValues.Count > 0)
            {
                this.ReadRelationInstance(context, relationValues);
            }
            return array;
        }

        /// <summary>
        /// Turns reader rows into instances; maxRecordCount 0 means no limit. For each row with a
        /// non-null key, an object already cached for that key is reused, and the row's other
        /// columns are not copied into it. Otherwise a new instance is created, filled, and cached
        /// under the key read back from it. Relation properties found while filling are appended to
        /// relationValues for the caller to load.
        /// </summary>
        private Array InnerReadInstances(ORMContext context, IDataReader reader, ORMTypeInfo type, List<RelationPropertyValue> relationValues, int maxRecordCount)
        {
            ORMPropertyInfo keyProperty = type.KeyProperty;
            ArrayList list = new ArrayList();
            ORMTypeMappingHelper helper = this.GetHelper(type);
            while (reader.Read())
            {
                object instance;
                if ((maxRecordCount > 0) && (list.Count >= maxRecordCount))
                {
                    break;
                }
                instance = null;
                if (keyProperty != null)
                {
                    object dbKeyValue = helper.GetDBValue(reader, keyProperty.Name);
                    if ((dbKeyValue != null) && (!DBNull.Value.Equals(dbKeyValue)))
                    {
                        // The engine-wide buffer applies only when BufferLevel is not None and
                        // either BufferLevel is Both or the type itself is marked Buffered.
                        if ((this.Config.BufferLevel != ORMBufferLevel.None) && ((this.Config.BufferLevel == ORMBufferLevel.Both) || type.Buffered))
                        {
                            instance = this.Buffer.GetBufferedInstance(dbKeyValue, helper.InstanceType);
                            if (instance != null)
                            {
                                list.Add(instance);
                                continue;
                            }
                        }
                        // The context buffer is always checked. Within one operation, a key that
                        // appears again, for example through a relation back to a parent, maps to
                        // the object already built.
                        instance = context.Buffer.GetBufferedInstance(dbKeyValue, helper.InstanceType);
                        if (instance != null)
                        {
                            list.Add(instance);
                            continue;
                        }
                    }
                }
                // Rows without a key property, or with a null key, always produce a new object and
                // are never cached.
                instance = helper.CreateInstance();
                helper.FillInstance(context, reader, instance, relationValues);
                list.Add(instance);
                ORMPerformanceCounter.Increment(ORMPerformanceCounter.Name_Instance);
                if (keyProperty != null)
                {
                    // The key is taken from the filled object instead of the raw column, so it has
                    // the same form the buffers are later searched with.
                    object keyValue = helper.GetPropertyValue(instance, keyProperty.Name);
                    if ((keyValue != null) && (!DBNull.Value.Equals(keyValue)))
                    {
                        if ((this.Config.BufferLevel != ORMBufferLevel.None) && ((this.Config.BufferLevel == ORMBufferLevel.Both) || type.Buffered))
                        {
                            this.Buffer.SaveBufferedInstance(helper.InstanceType, keyValue, instance);
                        }
                        context.Buffer.SaveBufferedInstance(helper.InstanceType, keyValue, instance);
                    }
                }
            }
            // ArrayList.ToArray(Type) yields an array typed as the mapped class, which callers can
            // cast to, for example, Customer[].
            return list.ToArray(type.InstanceType);
        }

        /// <summary>
        /// Loads the relation properties gathered while reading rows, and returns how many
        /// properties were assigned, including those set by recursive loads. Each child read can
        /// gather its own relation values, which are loaded depth-first right after that property
        /// is set.
        /// </summary>
        private int ReadRelationInstance(ORMContext context, List<RelationPropertyValue> relationValues)
        {
            int count = 0;
            foreach (RelationPropertyValue current in relationValues)
            {
                ORMRelationStyle runtimeStyle = current.Property.Relation.RuntimeStyle;
                // Both one-to-many styles build a new collection of the property's declared type
                // and fill it with the element type's instances through the collection's add
                // method.
                if ((runtimeStyle == ORMRelationStyle.OneToMany) || (runtimeStyle == ORMRelationStyle.OneToManyWithKeyList))
                {
                    ORMTypeInfo type = this.Project.Types[CollectionTypeHelper.GetElementType(current.Property.PropertyType)];
                    object collection = Activator.CreateInstance(current.Property.PropertyType);
                    MethodInfo addMethod = CollectionTypeHelper.GetAddMethod(current.Property.PropertyType);
                    ORMPropertyInfo childProperty = current.Property.Relation.ChildProperty;
                    ORMPropertyInfo keyProperty = type.KeyProperty;
                    if (childProperty == null)
                    {
                        childProperty = type.KeyProperty;
                    }
                    IDataReader reader = null;
                    // The owner's helper prepares the command from the property's command text and
                    // the owner's value. If it returns false, no query runs and the property keeps
                    // its current value.
                    if (runtimeStyle == ORMRelationStyle.OneToMany)
                    {
                        ORMTypeMappingHelper helper = this.GetHelper(current.Property.OwnerType);
                        if (helper.FillDBCommand(context, helper.GetPropertyCommandText(current.Property.Name), current.Instance, current.Property.Name, current.Value))
                        {
                            this.BeforeExecuteCommand(context, context.Command);
                            reader = context.Command.ExecuteReader(CommandBehavior.SingleResult);
                        }
                    }
                    else if (runtimeStyle == ORMRelationStyle.OneToManyWithKeyList)
                    {
                        ORMTypeMappingHelper helper = this.GetHelper(current.Property.OwnerType);
                        // A property with its own CommandText lets the helper prepare the query.
                        // Otherwise the stored value is treated as a comma-separated list of keys.
                        if (Util.HasContent(current.Property.CommandText))
                        {
                            helper.FillDBCommand(context, helper.GetPropertyCommandText(current.Property.Name), current.Instance, current.Property.Name, current.Value);
                        }
                        else if (keyProperty != null)
                        {
                            StringBuilder sql = new StringBuilder();
                            // Each key becomes its own parameter inside In ( ... ), named by the
                            // key field plus a running index: field+"0", field+"1", and so on.
                            sql.Append(this.GetHelper(type).SelectCommandText + " Where " + keyProperty.RuntimeDBFieldName + " In ( ");
                            context.Command.Parameters.Clear();
                            // For example, the value "3, 'O''Neil', ,7" splits into "3",
                            // "'O''Neil'", "" and "7". The quotes are stripped and the doubled
                            // quote collapsed, giving O'Neil, the blank is skipped, and three
                            // parameters result.
                            string[] keys = Convert.ToString(current.Value).Split(',');
                            int keyCount = 0;
                            foreach (string rawKey in keys)
                            {
                                string key = rawKey.Trim();
                                if (key.Length >= 2 && key.StartsWith("'") && key.EndsWith("'"))
                                {
                                    key = key.Substring(1, key.Length - 2).Replace("''", "'");
                                }
                                if (key.Length == 0)
                                {
                                    continue;
                                }
                                if (keyCount > 0)
                                {
                                    sql.Append(" , ");
                                }
                                // Keys are passed as trimmed strings, and keyCount counts only the
                                // keys actually added, so skipped blanks leave no gaps in the
                                // parameter names.
                                ORMDBCommand.AppendParameterSQL(sql, keyProperty.RuntimeDBFieldName + keyCount, key, this.Config.ParameterStyle, context.Command);
                                keyCount++;
                            }
                            // With no keys, In ( NULL ) matches no row, so the owner gets an
                            // empty collection.
                            if (keyCount == 0)
                            {
                                sql.Append("NULL");
                            }
                            sql.Append(" )");
                            context.Command.CommandText = sql.ToString();
                        }
                        this.BeforeExecuteCommand(context, context.Command);
                        reader = context.Command.ExecuteReader(CommandBehavior.SingleResult);
                    }
                    // The collection is assigned even when no child rows come back, so the owner
                    // ends up with an empty collection rather than a null one.
                    if (reader != null)
                    {
                        List<RelationPropertyValue> childRelationValues = new List<RelationPropertyValue>();
                        Array children = this.InnerReadInstances(context, reader, type, childRelationValues, 0);
                        reader.Close();
                        foreach (object child in children)
                        {
                            addMethod.Invoke(collection, new object[] { child });
                        }
                        this.GetHelper(current.Property.OwnerType).SetPropertyValue(current.Instance, current.Property.Name, collection);
                        count++;
                        if (childRelationValues.Count > 0)
                        {
                            count += this.ReadRelationInstance(context, childRelationValues);
                        }
                    }
                }
                else if (runtimeStyle == ORMRelationStyle.OneToOne)
                {
                    List<RelationPropertyValue> childRelationValues = new List<RelationPropertyValue>();
                    object related = null;
                    ORMTypeInfo ormType = current.Property.OwnerType;
                    ORMTypeMappingHelper mappingHelper = this.GetHelper(ormType);
                    // Without a custom CommandText, the stored value is taken as the related
                    // object's key and the engine buffer is checked first. A hit is assigned
                    // without querying, and its own relations are not reloaded.
                    if (!Util.HasContent(current.Property.CommandText))
                    {
                        related = this.Buffer.GetBufferedInstance(current.Value, current.Property.PropertyType);
                    }
                    if (related == null)
                    {
                        // Reads at most one row of the property's type. If the helper declines to
                        // prepare the command or no row matches, the property keeps its current
                        // value and nothing is counted.
                        if (mappingHelper.FillDBCommand(context, mappingHelper.GetPropertyCommandText(current.Property.Name), current.Instance, current.Property.Name, current.Value))
                        {
                            this.BeforeExecuteCommand(context, context.Command);
                            IDataReader reader = context.Command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                            if (reader != null)
                            {
                                ORMTypeInfo relatedType = this.Project.Types[current.Property.PropertyType];
                                Array array = this.InnerReadInstances(context, reader, relatedType, childRelationValues, 1);
                                reader.Close();
                                if ((array != null) && (array.Length > 0))
                                {
                                    related = array.GetValue(0);
                                }
                            }
                        }
                    }
                    if (related != null)
                    {
                        this.GetHelper(current.Property.OwnerType).SetPropertyValue(current.Instance, current.Property.Name, related);
                        count++;
                        if (childRelationValues.Count > 0)
                        {
                            count += this.ReadRelationInstance(context, childRelationValues);
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the number of rows affected, or 0 when the helper's PrepareUpdateCommand returns
        /// false and nothing runs. Related objects are not saved by this call.
        /// </summary>
        public int Update(object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            ORMTypeInfo ormType = this.Project.Types[instance.GetType()];
            if (ormType == null)
            {
                throw new NotSupportedException(instance.GetType().FullName);
            }
            using (ORMDBCommand command = new ORMDBCommand(this))
            {
                ORMContext context = new ORMContext(this);
                context.Command = command;
                SetCurrentContext(context);
                int count = 0;
                ORMTypeMappingHelper helper = this.GetHelper(ormType);
                if (helper.PrepareUpdateCommand(context, instance))
                {
                    this.BeforeExecuteCommand(context, context.Command);
                    count = context.Command.ExecuteNonQuery();
                }
                SetCurrentContext(null);
                return count;
            }
        }

        /// <summary>
        /// Same sequence as Update, but with the helper's insert command. A key has to be set
        /// beforehand, for example through GenerateInstaceID, if the mapping needs one.
        /// </summary>
        public int Insert(object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            ORMTypeInfo ormType = this.Project.Types[instance.GetType()];
            if (ormType == null)
            {
                throw new NotSupportedException(instance.GetType().FullName);
            }
            using (ORMDBCommand command = new ORMDBCommand(this))
            {
                ORMContext context = new ORMContext(this);
                context.Command = command;
                SetCurrentContext(context);
                int count = 0;
                ORMTypeMappingHelper helper = this.GetHelper(ormType);
                if (helper.PrepareInsertCommand(context, instance))
                {
                    this.BeforeExecuteCommand(context, context.Command);
                    count = context.Command.ExecuteNonQuery();
                }
                SetCurrentContext(null);
                return count;
            }
        }

        /// <summary>
        /// Obtains a new key from GenerateID and writes it into the instance's key property through
        /// the helper. It returns true once the assignment completes.
        /// </summary>
        public virtual bool GenerateInstaceID(object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            ORMTypeInfo ormType = this.Project.Types[instance.GetType()];
            object value = this.GenerateID(instance.GetType());
            ORMPropertyInfo keyProperty = ormType.KeyProperty;
            ORMTypeMappingHelper helper = this.GetHelper(ormType);
            helper.SetPropertyValue(instance, keyProperty.Name, value);
            return true;
        }

        /// <summary>
        /// Lets the type's helper produce a new key within a fresh context and command. If no
        /// helper is available, it returns null.
        /// </summary>
        public virtual object GenerateID(Type instanceType)
        {
            if (instanceType == null)
            {
                throw new ArgumentNullException("instanceType");
            }
            ORMTypeInfo ormType = this.Project.Types[instanceType];
            ORMTypeMappingHelper helper = this.GetHelper(ormType);
            if (helper == null)
            {
                return null;
            }
            using (ORMDBCommand command = new ORMDBCommand(this))
            {
                ORMContext context = new ORMContext(this);
                context.Command = command;
                SetCurrentContext(context);
                object id = helper.GenerateID(context);
                SetCurrentContext(null);
                return id;
            }
        }

        /// <summary>
        /// Deletes the instance's row and, for relations marked UniteDelete, the related objects
        /// currently held in its properties. It returns the total number of rows removed.
        /// </summary>
        public int Delete(object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            ORMTypeInfo type = this.Project.Types[instance.GetType()];
            if (type == null)
            {
                throw new NotSupportedException(instance.GetType().FullName);
            }
            using (ORMDBCommand command = new ORMDBCommand(this))
            {
                ORMContext context = new ORMContext(this);
                context.Command = command;
                SetCurrentContext(context);
                int count = this.InnerDelete(context, instance);
                SetCurrentContext(null);
                return count;
            }
        }

        /// <summary>
        /// Recursive step shared by the cascade: each child is deleted under the same context and
        /// command as its owner.
        /// </summary>
        private int InnerDelete(ORMContext context, object instance)
        {
            ORMTypeInfo type = this.Project.Types[instance.GetType()];
            if (type == null)
            {
                throw new NotSupportedException(instance.GetType().FullName);
            }
            ORMTypeMappingHelper mappingHelper = this.GetHelper(type);
            int count = 0;
            if (mappingHelper.PrepareDeleteCommand(context, instance))
            {
                this.BeforeExecuteCommand(context, context.Command);
                count = context.Command.ExecuteNonQuery();
            }
            // Evicts from the engine buffer and cascades only when the owner's own delete affected
            // a row. For example, an order that removes 1 row, holding two loaded lines that each
            // remove 1, yields 3.
            if (count > 0)
            {
                this.Buffer.RemoveBufferedInstance(mappingHelper.GetKeyValue(instance), instance);
                foreach (ORMPropertyInfo info in type.Properties)
                {
                    // Ignored properties and properties without a relation take no part. The
                    // cascade follows only objects already loaded into the properties, not rows
                    // still in the database.
                    if (!info.Ignore && (info.Relation != null))
                    {
                        if (!info.Relation.UniteDelete)
                        {
                            continue;
                        }
                        ORMRelationStyle runtimeStyle = info.Relation.RuntimeStyle;
                        // A one-to-one child is deleted through its own type's helper. A null
                        // property is skipped.
                        if (runtimeStyle == ORMRelationStyle.OneToOne)
                        {
                            object child = mappingHelper.GetPropertyValue(instance, info.Name);
                            if (child != null)
                            {
                                count += this.InnerDelete(context, child);
                            }
                            continue;
                        }
                        // Every element of a one-to-many collection is deleted in turn. Values
                        // that are not enumerable are skipped.
                        if ((runtimeStyle == ORMRelationStyle.OneToMany) || (runtimeStyle == ORMRelationStyle.OneToManyWithKeyList))
                        {
                            object propertyValue = mappingHelper.GetPropertyValue(instance, info.Name);
                            if ((propertyValue != null) && (propertyValue is IEnumerable))
                            {
                                foreach (object child in (IEnumerable)propertyValue)
                                {
                                    count += this.InnerDelete(context, child);
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Releases the database and empties the event sender and the engine buffer. The engine is
        /// removed as LocalInstance only on the disposing thread, and only if it is the engine
        /// registered there.
        /// </summary>
        public void Dispose()
        {
            this._DataBase.Dispose();
            if (Thread.GetData(myDataStoreSlot) == this)
            {
                Thread.SetData(myDataStoreSlot, null);
            }
            this._EventSender.Clear();
            this._Buffer.Clear();
        }

        /// <summary>
        /// Slot for the per-thread ORMContext behind CurrentContext; a GUID name keeps allocation
        /// from colliding with any other named slot.
        /// </summary>
        private static LocalDataStoreSlot myContextSlot = Thread.AllocateNamedDataSlot(Guid.NewGuid().ToString());
    }
}
