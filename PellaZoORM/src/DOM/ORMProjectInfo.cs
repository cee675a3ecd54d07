/*
 * Holds a project model made of a list of type descriptions, a list of dictionary descriptions and
 * a list of support table names, all settable so the XML serializer can fill them. Types enter
 * through AddType, which registers a type and, recursively, each type reachable through its
 * non-ignored relation properties, then calls UpdateState. UpdateState attaches each type to this
 * project and links each relation to a property of its child type. Merge folds another project's
 * types in by instance type name, and the three operations lock on this instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Xml.Serialization;
using System.ComponentModel;

namespace PellaZo.ORM.DOM
{
    ///<summary>
    /// A ORMProjectInfo descript the Project informations.
    ///</summary>
    [Serializable]
    public class ORMProjectInfo
    {
        public ORMProjectInfo()
        {
        }

        private string _Name = null;

        [DefaultValue(null)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private ORMTypeInfoList _Types = new ORMTypeInfoList();
        [XmlArrayItem("Type", typeof(ORMTypeInfo))]
        public ORMTypeInfoList Types
        {
            get { return _Types; }
            set { _Types = value; }
        }

        private ORMDictionaryInfoList _Dictionaries = new ORMDictionaryInfoList();
        [XmlArrayItem("Dictionary", typeof(ORMDictionaryInfo))]
        public ORMDictionaryInfoList Dictionaries
        {
            get { return _Dictionaries; }
            set { _Dictionaries = value; }
        }

        /// <summary>
        /// Returns the description for t, which is the existing one when t is already registered.
        /// The nested UpdateState call takes the same lock again, which works because C# locks can
        /// be re-entered by the thread that holds them.
        /// </summary>
        public ORMTypeInfo AddType(Type t)
        {
            lock (this)
            {
                ORMTypeInfo type = InnerAddType(t);
                UpdateState();
                return type;
            }
        }

        private ORMTypeInfo InnerAddType(Type t)
        {
            if (Types.Contains(t))
                return Types[t];
            ORMTypeInfo type = new ORMTypeInfo();
            type.Load(t);
            type.Project = this;
            // The type is added before its properties are walked, so a relation that leads back to
            // it, directly or through a cycle, finds it registered and the recursion stops.
            Types.Add(type);
            foreach (ORMPropertyInfo p in type.Properties)
            {
                if (p.Ignore)
                    continue;
                if (p.HasRelation)
                {
                    Type pType = p.PropertyType;
                    // For a collection property the related type is its element type, so a
                    // List<Line> property registers Line rather than the list type.
                    if (CollectionTypeHelper.IsCollectionType(p.PropertyType))
                    {
                        pType = CollectionTypeHelper.GetElementType(p.PropertyType);
                    }
                    if (Types[pType] == null)
                    {
                        InnerAddType(pType);
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Relinks every relation in every registered type whose related type is registered.
        /// </summary>
        public void UpdateState()
        {
            lock (this)
            {
                foreach (ORMTypeInfo typeInfo in Types)
                {
                    typeInfo.Project = this;
                    typeInfo.UpdateState();
                    foreach (ORMPropertyInfo propInfo in typeInfo.Properties)
                    {
                        if (propInfo.Relation != null)
                        {
                            ORMTypeInfo t = null;
                            // One-to-many relations sit on collection properties, so the child
                            // type is looked up by element type; the other styles look it up by
                            // the property type itself.
                            if (propInfo.Relation.RuntimeStyle == ORMRelationStyle.OneToMany ||
                                propInfo.Relation.RuntimeStyle == ORMRelationStyle.OneToManyWithKeyList)
                            {
                                t = Types[CollectionTypeHelper.GetElementType(propInfo.PropertyType)];
                            }
                            else
                            {
                                t = Types[propInfo.PropertyType];
                            }
                            // A relation that AddType did not follow, such as one on a value
                            // type, has no registered child type and is left unlinked.
                            if (t == null)
                                continue;
                            // The child end is the child type's property named by
                            // ChildPropertyName; when no property has that name, the child type's
                            // key property is used instead.
                            propInfo.Relation.ChildProperty = t.Properties.GetByName(propInfo.Relation.ChildPropertyName);
                            if (propInfo.Relation.ChildProperty == null)
                            {
                                propInfo.Relation.ChildProperty = t.KeyProperty;
                            }
                        }
                    }
                }
            }
        }

        private List<string> _SupportTables = new List<string>();

        public List<string> SupportTables
        {
            get { return _SupportTables; }
            set { _SupportTables = value; }
        }

        /// <summary>
        /// Returns false for null or this same project, otherwise true. Incoming types with no
        /// match by InstanceTypeName are added as clones, and matched ones are merged into the
        /// existing description. Dictionaries and support tables are left as they are, and this
        /// method does not call UpdateState.
        /// </summary>
        public bool Merge(ORMProjectInfo project)
        {
            if (project == null || project == this)
                return false;
            lock (this)
            {
                foreach (ORMTypeInfo type in project.Types)
                {
                    ORMTypeInfo typeToMerge = Types[type.InstanceTypeName];
                    if (typeToMerge == null)
                    {
                        typeToMerge = type.Clone();
                        Types.Add(typeToMerge);
                    }
                    else
                    {
                        typeToMerge.Merge(type);
                    }
                }
                return true;
            }
        }
    }
}
