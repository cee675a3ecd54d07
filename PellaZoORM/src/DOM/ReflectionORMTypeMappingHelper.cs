/*
 * Maps rows of a data reader onto object instances and builds the SQL text for reading, inserting,
 * updating and deleting them, all driven by the ORMType mapping and by reflection on each
 * property's PropertyInfo. FillInstance copies reader columns into properties. Values for plain
 * properties are converted and set right away. One-to-one relations are resolved from the context
 * or engine buffers when possible, and other relation values are queued for the caller. The
 * Prepare methods each clear the parameters of the shared context.Command, write its CommandText
 * and add parameters through ORMDBCommand.AppendParameterSQL. In ForGenerateCode mode they pass
 * the ORMPropertyInfo in place of a runtime value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Reflection;
using PellaZo.Common;

namespace PellaZo.ORM.DOM
{
    /// <summary>
    /// 使用反射的实例构造器
    /// </summary>
    internal class ReflectionORMTypeMappingHelper : ORMTypeMappingHelper
    {
        /// <summary>
        /// A mapping is required because every member reads its properties, table name or key from
        /// ORMType.
        /// </summary>
        public ReflectionORMTypeMappingHelper(ORMTypeInfo type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            this.ORMType = type;
        }

        #region 接口实现
        public override bool FillInstance(ORMContext context, IDataReader reader, object instance, List<RelationPropertyValue> relationValues)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            // Each column is checked against every mapped property, with no break after a match,
            // so one column can fill several properties whose names it matches.
            int count = reader.FieldCount;
            for (int i = 0; i < count; i++)
            {
                string field = reader.GetName(i);
                foreach (ORMPropertyInfo property in this.ORMType.Properties)
                {
                    if (!property.MatchDBFieldName(field))
                    {
                        continue;
                    }
                    //跳过忽略和延迟读取字段
                    if ((property.Ignore) || (property.DelayLoad))
                    {
                        continue;
                    }
                    object value = reader.GetValue(i);
                    if (property.HasRelation)
                    {
                        // A one-to-one value is first looked up as an already loaded instance, in
                        // the context buffer and then in the engine-wide buffer. A hit is assigned
                        // at once and is not queued.
                        if (property.Relation.RuntimeStyle == ORMRelationStyle.OneToOne)
                        {
                           object bufferValue =  context.Buffer.GetBufferedInstance(value, property.PropertyType);
                           if (bufferValue == null)
                           {
                               bufferValue = context.Framework.Buffer.GetBufferedInstance(value, property.PropertyType);
                           }
                           if (bufferValue != null)
                           {
                               this.SetPropertyValue(instance, property.Name, bufferValue);
                               continue;
                           }
                        }
                        //延迟关联赋值
                        if (relationValues != null)
                        {
                            // Relation values that are not resolved here are queued with their
                            // instance and raw column value, for the caller to resolve after the
                            // read. With a null list they are dropped.
                            relationValues.Add(new RelationPropertyValue(instance, property, value));
                        }
                    }
                    else
                    {
                        object refValue = null;
                        // The raw value is converted to the property's CLR type. When conversion
                        // fails the property keeps its current value and no error is raised.
                        if (ValueTypeHelper.TryConvertTo(value, property.PropertyInfo.PropertyType, ref refValue))
                        {
                            this.SetPropertyValue(instance, property.Name, refValue);
                        }
                    }
                }
            }
            // Returns true on every path that does not throw.
            return true;
        }

        public override object GetPropertyValue(object instance, string name)
        {
            // Looks the property up by its mapped name and reads it by reflection. FillInstance,
            // GetKeyValue and PrepareDeleteCommand all go through this pair of accessors.
            ORMPropertyInfo p = this.ORMType.Properties[name];
            return p.PropertyInfo.GetValue(instance, null);
        }

        public override void SetPropertyValue(object instance, string name, object Value)
        {
            ORMPropertyInfo p = this.ORMType.Properties[name];
            p.PropertyInfo.SetValue(instance, Value, null);
        }

        public override string SelectCommandText
        {
            get { return this.ORMType.GetSelectCommandText(); }
        }
        /// <summary>
        /// Builds a comma-separated column list that skips ignored, delay-load and one-to-many
        /// properties. For example, Id, Name and a one-to-many Orders give "Id , Name". The
        /// empty-name check applies only to relation properties.
        /// </summary>
        internal string GetDBFieldList()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ORMPropertyInfo property in this.ORMType.Properties)
            {
                //忽略和延迟读取字段
                if (!((property.Ignore) || (property.DelayLoad)))
                {
                    if (property.HasRelation)
                    {
                        //要忽略一对多关系字段
                        if (property.Relation.RuntimeStyle == ORMRelationStyle.OneToMany)
                        {
                            continue;
                        }
                        //仍然忽略空数据库字段名
                        if (!Util.HasContent(property.DBFieldName))
                        {
                            continue;
                        }
                    }
                    // The separator goes before every column except the first, so the list has no
                    // leading or trailing comma.
                    if (sb.Length > 0)
                    {
                        sb.Append(" , ");
                    }
                    sb.Append(property.DBFieldName);
                }
            }
            return sb.ToString();
        }

        public override object  CreateInstance()
        {
            // Activator.CreateInstance(Type) needs a public parameterless constructor on the
            // instance type and throws MissingMethodException without one.
            return Activator.CreateInstance(this.ORMType.InstanceType);
        }

        public override string GetPropertyCommandText(string name)
        {
            ORMPropertyInfo property = this.ORMType.Properties[name];
            // An explicit CommandText on the property always wins over a generated one.
            if (Util.HasContent(property.CommandText))
            {
                return property.CommandText;
            }
            else
            {
                //如果是关联属性并且没有设置 CommandText，则自动根据关联字段生成command
                if (property.HasRelation)
                {
                    if (property.OwnerType == null)
                    {
                        throw new InvalidOperationException("Owner is null");
                    }
                    // For one-to-many and key-list relations the property type is a collection, so
                    // the child type is its element type, for example Order for a List of Order.
                    Type child = property.PropertyType;
                    if (property.Relation.RuntimeStyle == ORMRelationStyle.OneToMany || property.Relation.RuntimeStyle == ORMRelationStyle.OneToManyWithKeyList)
                    {
                        child = CollectionTypeHelper.GetElementType(property.PropertyType);
                    }
                    // The child type is looked up in the same project as the owning type, and a
                    // type that is not mapped there throws.
                    ORMTypeInfo childType = property.OwnerType.Project.Types[child];
                    if (childType == null)
                    {
                        throw new InvalidOperationException("childType is null");
                    }
                    ORMPropertyInfo parent = property.Relation.ParentProperty;
                    ORMPropertyInfo childProperty = property.Relation.ChildProperty;

                    if (childProperty == null)
                    {
                        throw new InvalidOperationException("child property is null");
                    }
                    // For a child column CustomerID and a parent property ID the result is the
                    // child's select text followed by " Where CustomerID = [%@ID%]". The parent is
                    // referred to by property name, not by column name.
                    return childType.GetSelectCommandText() + " Where " + childProperty.DBFieldName
                        + " = [%@" + parent.Name +"%]";
                }
                else
                {
                    //基本属性不设置 CommandText
                    return null;
                }
               
            }
        }
        public override object GetDBValue(IDataReader reader, string propertyName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            ORMPropertyInfo property = this.ORMType.Properties[propertyName];
            if (property == null)
            {
                throw new NotSupportedException(propertyName);
            }

            // Checks columns in reader order. For each column it tries DBFieldName, then both
            // ComparabilityDBFieldName values, then the property name, all case-insensitive. So an
            // earlier column that matches only the property name beats a later column that matches
            // DBFieldName.
            int count = reader.FieldCount;
            for (int i = 0; i < count; i++)
            {
                string field = reader.GetName(i);
                //match DBFieldName
                if (string.Compare(field, property.DBFieldName, true) == 0)
                {
                    return reader.GetValue(i);
                }
                //if not match DBFieldName match ComparabilityDBFieldName
                if (Util.HasContent(property.ComparabilityDBFieldName) &&
                        string.Compare(field, property.ComparabilityDBFieldName, true) == 0)
                {
                    return reader.GetValue(i);
                }
                if (Util.HasContent(property.ComparabilityDBFieldName2) &&
                        string.Compare(field, property.ComparabilityDBFieldName2, true) == 0)
                {
                    return reader.GetValue(i);
                }
                //if not match DBFieldName(or ComparabilityDBFieldName) match propertyName
                if (string.Compare(field, property.Name, true) == 0)
                {
                    return reader.GetValue(i);
                }
            }
            // When no column matches, the result is DBNull.Value, so a missing column cannot be
            // told apart from a database null.
            return DBNull.Value;
        }
        public override bool PrepareDeleteCommand(ORMContext context, object instance)
        {
            StringBuilder CommandText = new StringBuilder();
            ORMPropertyInfo key = this.ORMType.KeyProperty;
            // Parameters are cleared because the context command is shared, so parameters from an
            // earlier Prepare call would otherwise stay on it.
            context.Command .Parameters.Clear();
            CommandText.Append("Delete From " + this.ORMType.TableName + " Where " + key.RuntimeDBFieldName + " = ");
            object o = null;
            // In code-generation mode the key's ORMPropertyInfo is passed instead of a value, and
            // the instance is not read at all.
            if (context.ForGenerateCode)
            {
                o = key;
            }
            else
            {
                o = this.GetPropertyValue(instance, key.Name);
            }
            ORMDBCommand.AppendParameterSQL(CommandText, key.RuntimeDBFieldName, o, context.ParameterStyle, context.Command);
      
              context.Command.CommandText = CommandText.ToString();
            return true;
        }
        public override object GetKeyValue(object instance)
        {
            ORMPropertyInfo key = this.ORMType.KeyProperty;
            if (key != null)
            {
                return this.GetPropertyValue(instance, key.Name);
            }
            else
            {
                throw new NotSupportedException("GetKeyValue method");
            }
  
        }

        /// <summary>
        /// Insert Into 语句生成
        /// </summary>
        /// <param name="context"></param>
        /// <param name="instance"></param>
        /// <returns></returns>
        public override bool PrepareInsertCommand(ORMContext context, object instance)
        {
            // Cleared for the same reason as in PrepareDeleteCommand: the command object is reused
            // between statements.
            context.Command.Parameters.Clear();
            StringBuilder fieldCommand = new StringBuilder();
            StringBuilder valueCommand = new StringBuilder();

            foreach (ORMPropertyInfo property in this.ORMType.Properties)
            {
                // Only Ignore and DBReadonly exclude a column here. Unlike in GetDBFieldList,
                // delay-load properties are still written.
                if (!((property.Ignore) || (property.DBReadonly)))
                {
                    // 一对多关系时，需要将外键值设置，而不是回写到一对多对象集合属性中
                    if (property.Relation != null && property.Relation.RuntimeStyle == ORMRelationStyle.OneToMany)
                    {
                        continue;
                    }
                    
                    //修改为运行时 DBFieldName
                    String field = property.RuntimeDBFieldName;

                    if (!Util.HasContent(field))
                    {
                        continue;
                    }
                    // Both builders get their separator together, so the n-th column always lines
                    // up with the n-th value.
                    if (fieldCommand.Length > 0)
                    {
                        fieldCommand.Append(" , ");
                        valueCommand.Append(" , ");
                    }
                    fieldCommand.Append(field);
                    object value = null;
                    if (context.ForGenerateCode)
                    {
                        value = property;
                    }
                    else
                    {
                        // GetDBPropertyValue supplies the value to store for the property, taking
                        // the context into account.
                        value = GetDBPropertyValue(context, instance, property.Name);
                    }
                    ORMDBCommand.AppendParameterSQL(valueCommand, field, value, context.ParameterStyle, context.Command);
                }
            }
            // Returns false, leaving CommandText unchanged, when no property yields a column. The
            // parameters have already been cleared by then.
            if (fieldCommand.Length > 0)
            {

                context.Command.CommandText = "Insert Into " + this.ORMType.TableName + " ( " + fieldCommand.ToString() + " )\r\n Values ( " + valueCommand.ToString() + " )";
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool PrepareUpdateCommand(ORMContext context,  object instance)
        {
            context.Command.Parameters.Clear();
            ORMPropertyInfo key = this.ORMType.KeyProperty;
            // Updates need a key for the Where clause, so a type without one throws before any
            // text is built.
            if (key == null)
            {
                throw new InvalidOperationException(this.ORMType.InstanceTypeName + "Not exist key field");
            }
            StringBuilder CommandText = new StringBuilder();
            foreach (ORMPropertyInfo property in this.ORMType.Properties)
            {
                // The key field is left out of the Set list because it is used only in the Where
                // clause.
                if (!((property.Ignore) || (property.DBReadonly) || (property.KeyField)))
                {
                    // 一对多关系时，需要将外键值设置，而不是回写到一对多对象集合属性中
                    if (property.Relation != null && property.Relation.RuntimeStyle == ORMRelationStyle.OneToMany)
                    {
                        continue;
                    }

                    //修改为运行时 DBFieldName
                    String field = property.RuntimeDBFieldName;

                    if (!Util.HasContent(field))
                    {
                        continue;
                    }
                    if (CommandText.Length > 0)
                    {
                        CommandText.Append(" , ");
                    }
                    CommandText.Append("\r\n   " + field + " = ");
                    object value = null;
                    if (context.ForGenerateCode)
                    {
                        value = property;
                    }
                    else
                    {
                        value = GetDBPropertyValue(context, instance, property.Name);
                    }
                    ORMDBCommand.AppendParameterSQL(CommandText, field, value, context.ParameterStyle, context.Command);
                }
            }
            {
                // The key is handled after the loop, so its parameter is added to the command
                // after all Set parameters, in the same order as it appears in the text.
                object value = null;
                if (context.ForGenerateCode)
                {
                    value = key;
                }
                else
                {
                    value = GetDBPropertyValue(context, instance, key.Name);
                }
                // The "Update ... Set" prefix is inserted at position 0 only after the Set list is
                // built, because the loop above uses an empty builder to decide whether a
                // separator is needed.
                CommandText.Insert(0, "Update " + this.ORMType.TableName + " Set ");
                CommandText.Append("\r\nWhere " + key.RuntimeDBFieldName + " = ");
                ORMDBCommand.AppendParameterSQL(CommandText, key.RuntimeDBFieldName, value, context.ParameterStyle, context.Command);
            }
            context.Command.CommandText = CommandText.ToString();
            return true;
        }

        public override Object GenerateID(ORMContext context)
        {
            ORMPropertyInfo key = this.ORMType.KeyProperty;
            if ((key != null) && (key.IDGenerate != null))
            {
                // Increase delegates to the engine with the table and key column. CurrentTime and
                // GUID are produced locally as strings.
                switch (key.IDGenerate.Style)
                {
                    case ORMIDGenerateStyle.Increase:
                        return context.Framework.GenerateIncreaseID(context, this.ORMType.TableName, key.RuntimeDBFieldName);
                    case ORMIDGenerateStyle.CurrentTime:
                        System.DateTime now = System.DateTime.Now;
                        if (Util.HasContent(key.IDGenerate.Format))
                        {
                            // CurrentTime uses local time. With a Format such as "yyyyMMddHHmmss"
                            // the key is a 14-digit string; without one it uses the current
                            // culture's default date-time text.
                            return now.ToString(key.IDGenerate.Format);

                        }
                        else
                        {
                            return now.ToString();
                        }
                    case ORMIDGenerateStyle.Custom:
                        // Custom and any style without a case fall through to return null, so the
                        // caller receives no ID.
                        break;
                    case ORMIDGenerateStyle.GUID:
                        System.Guid g = System.Guid.NewGuid();
                        if (Util.HasContent(key.IDGenerate.Format))
                        {
                            // A GUID Format of "N" gives 32 hex digits without hyphens; with no
                            // format the hyphenated 36-character form is used.
                            return  g.ToString(key.IDGenerate.Format);

                        }
                        else
                        {
                            return g.ToString();
                        }
                  
                }
                return null;
            }
            // A type with no key, or a key without IDGenerate settings, cannot produce IDs and
            // throws.
            throw new NotSupportedException(this.ORMType.InstanceTypeName + " GenerateID");
        }
        #endregion

    }
}
