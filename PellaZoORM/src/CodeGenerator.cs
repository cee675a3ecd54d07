/*
 * Generates C# source text for an ORM. For each mapped type it emits a helper subclass of
 * ORMTypeMappingHelper whose methods use direct property access to read rows, get and set
 * properties, generate keys and build delete, insert and update commands. When any property is
 * delay-loaded, it also emits a nested _Temp subclass of the mapped type that loads related
 * records on first access. GenerateClassesCode wraps GenerateClassCode output for several types in
 * one namespace; GenerateClassCode asks a ReflectionORMTypeMappingHelper for command texts and
 * prepared commands and writes them out as literals through WriteCommandCode, ToStringValueCode
 * and ToTypeNameCode, while replacing the shared ORMContext's Command and setting its
 * ForGenerateCode. A separate group turns <% %> text templates into writing code, splitting them
 * with AnalyseVariableString and LastIndexOfRange, and GenareteCode2 turns a whole text file into
 * WriteLine statements.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace PellaZo.ORM
{
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Data;

    /// <summary>
    /// Description of CodeGenerator.
    /// </summary>
    public class CodeGenerator
    {
        /// <summary>
        /// Copies a text file into a file of C# statements, one writer.WriteLine call per input
        /// line, so the emitted code reproduces the text when run where a variable named writer
        /// exists. Line breaks are not carried inside the literals, because ReadLine strips them
        /// and each emitted statement adds its own.
        /// </summary>
        public static void GenareteCode2( string fileName , string outputFilename )
        {
            // The second argument turns on byte order mark detection, so the input encoding is
            // taken from a BOM when one is present.
            using( StreamReader reader = new StreamReader( fileName , true ) )
            {
                // Append is false, so an existing output file is overwritten; the generated
                // statements are written in the platform's default encoding.
                using( StreamWriter writer = new StreamWriter( outputFilename , false , System.Text.Encoding.Default ) )
                {
                    string line = reader.ReadLine();
                    while( line != null )
                    {
                        // Backslashes must be doubled before quotes are escaped; in the reverse
                        // order the backslash added in front of each quote would be doubled as
                        // well. Example: the input a"b\ becomes a\"b\\ and is emitted as
                        // writer.WriteLine("a\"b\\");.
                        line = line.Replace( "\\" , "\\\\" );
                        line = line.Replace( "\"" , "\\\"" );

                        writer.WriteLine( "writer.WriteLine(\"" + line + "\");" );
                        line = reader.ReadLine();
                    }
                }
            }
        }


        /// <summary>
        /// Turns a string value into a C# expression for it: null gives the keyword null, an empty
        /// string gives string.Empty, and anything else gives a quoted literal. Only carriage
        /// return, line feed, double quote and backslash are escaped; every other character, tabs
        /// included, is copied unchanged. Example: the three characters a, line feed, b become the
        /// literal "a\nb".
        /// </summary>
        private static string ToStringValueCode( string v )
        {
            if( v == null )
            {
                return "null";
            }
            if( v.Length == 0 )
            {
                return "string.Empty";
            }
            StringBuilder result = new StringBuilder();
            result.Append( "\"" );

            foreach( char ch in v )
            {
                if( ch == '\r' )
                    result.Append( "\\r" );
                else if( ch == '\n' )
                    result.Append( "\\n" );
                else if( ch == '\"' )
                    result.Append( "\\\"" );
                else if( ch == '\\' )
                    result.Append( "\\\\" );
                else
                    result.Append( ch );
            }

            result.Append( "\"" );
            return result.ToString();
        }

        /// <summary>
        /// Builds the C# spelling of a type for emitted code. Generic types become the definition's
        /// full name cut at the backtick, followed by the arguments in angle brackets, always fully
        /// qualified whatever fullName says; arrays recurse on the element type and add [].
        /// Example: Dictionary&lt;string,int[]&gt; yields
        /// System.Collections.Generic.Dictionary&lt;System.String,System.Int32[]&gt;, from the
        /// definition name ending in `2 and the arguments System.String and System.Int32 plus [].
        /// </summary>
        internal static string ToTypeNameCode( Type type , bool fullName )
        {
            string typeName = null;
            if( type.IsGenericType )
            {
                Type typeDefinition = type.GetGenericTypeDefinition();
                Type[] parameters = type.GetGenericArguments();
                StringBuilder parameterListText = new StringBuilder();
                foreach( Type t in parameters )
                {
                    if( parameterListText.Length > 0 )
                    {
                        parameterListText.Append( "," );
                    }
                    // Arguments are always requested with full names, and the recursion handles
                    // nested generics and arrays among them.
                    parameterListText.Append( ToTypeNameCode( t , true ) );
                }
                string definitionTypeName = typeDefinition.FullName;
                // Reflection names a generic definition with a backtick and its arity, which is
                // not valid C#, so only the part before the backtick is kept.
                int definitionTypeNameLength = definitionTypeName.IndexOf( "`" );
                if( definitionTypeNameLength > 0 )
                {
                    definitionTypeName = definitionTypeName.Substring( 0 , definitionTypeNameLength );
                    typeName = definitionTypeName + "<" + parameterListText.ToString() + ">";
                }
                else
                    typeName = type.FullName; 
            }
            else if( type.IsArray )
            {
                Type elementType = type.GetElementType();
                // The fullName flag is passed on, so an array of a non-generic type follows the
                // same short or full choice as its element.
                typeName = ToTypeNameCode( elementType , fullName ) + "[]";
            }
            else
            {
                if( fullName )
                {
                    typeName = type.FullName;
                }
                else
                {
                    typeName = type.Name;
                }
            }
            // Reflection separates a nested type from its containing type with +, while C# uses a
            // dot; for example Outer+Inner becomes Outer.Inner.
            typeName = typeName.Replace( "+" , "." );
            return typeName;
        }

        /// <summary>
        /// Writes statements that rebuild a prepared command at runtime: the command text as a
        /// literal assigned to variableName.CommandText, then one AddParameter call per parameter.
        /// Each parameter's Value must be an ORMPropertyInfo describing the property that supplies
        /// the value, and the emitted value expression reads that property from instanceName.
        /// currentPropertyName names the delay-load property whose getter is being written, or is
        /// null.
        /// </summary>
        private static void WriteCommandCode( TextWriter writer, ORMDBCommand cmd , string variableName , string instanceName , string currentPropertyName )
        {
            writer.WriteLine( "        " + variableName + ".CommandText = " + ToStringValueCode( cmd.CommandText ) + ";" );
            foreach( ORMDBParameter p in cmd.Parameters )
            {
                // The cast throws InvalidCastException if a parameter holds anything other than a
                // property description, so the command must come from a preparation run made for
                // code generation.
                PellaZo.ORM.DOM.ORMPropertyInfo pi = (PellaZo.ORM.DOM.ORMPropertyInfo)p.Value;
                PellaZo.ORM.DOM.ORMRelationInfo relation = pi.Relation;

                string valueExpression = null;
                if( relation != null )
                {
                    // A relation parameter needs the related object's child property to find the
                    // key to store, so a relation without one stops generation with
                    // NotSupportedException.
                    if( relation.ChildProperty == null )
                    {
                        throw new NotSupportedException( string.Format( ORMStrings.NotSupportedDelayLoad_Name , pi.Name ) );
                    }
                    // Inside the getter being generated, reading instanceName.PropertyName would
                    // call that same getter again, so the raw database value parked in the _Temp
                    // field DBValue_ is used instead; names are compared case-insensitively.
                    if( string.Compare( pi.Name , currentPropertyName , true ) == 0 )
                    {
                        valueExpression = "this.DBValue_" + pi.Name;
                    }
                    else
                    {
                        if( relation.RuntimeStyle == ORMRelationStyle.OneToOne )
                        {
                            // For a one-to-one relation the stored key is the related object's
                            // child property, or DBNull.Value when no related object is set; for a
                            // property Customer with child property ID this reads obj.Customer.ID.
                            valueExpression = instanceName + "." + pi.Name 
                                + " == null ? (object)DBNull.Value : ( object )"
                                + instanceName + "." + pi.Name + "." + relation.ChildProperty.Name;
                        }
                        else if( relation.RuntimeStyle == ORMRelationStyle.OneToManyWithKeyList )
                        {
                            // For a one-to-many relation stored as a key list, the emitted code
                            // asks the base helper's GetKeyValueList to build the stored value
                            // from the collection and the child property name, again giving
                            // DBNull.Value for a null collection.
                            valueExpression = instanceName + "." + pi.Name 
                                + " == null ? ( object) DBNull.Value : ( object )base.GetKeyValueList( context , "
                                + instanceName + "." + pi.Name + ", \"" 
                                + relation.ChildProperty.Name + "\")";
                        }

                    }
                }
                else
                {
                    // A plain property is passed as read from the instance, with no conversion in
                    // the emitted code.
                    valueExpression = instanceName + "." + pi.Name;
                }
                // The parameter name goes through ToStringValueCode, so a quote or backslash in it
                // stays valid inside the literal.
                writer.WriteLine( "        " + variableName + ".Parameters.AddParameter( " + ToStringValueCode( p.ParameterName ) + " , " + valueExpression + " );" );
            }
        }

        /// <summary>
        /// Produces one compilation unit: fixed using directives, a namespace block and the helper
        /// class for each type in array order, separated by blank lines. referenceTypes is handed
        /// to every GenerateClassCode call, so afterwards it holds each instance type and enum
        /// property type met; when it is null nothing is collected. The same context serves all
        /// types, and GenerateClassCode changes its Command and ForGenerateCode.
        /// </summary>
        public static string GenerateClassesCode( ORMContext context , PellaZo.ORM.DOM.ORMTypeInfo[] types , string nameSpace ,List<Type> referenceTypes )
        {
            StringWriter writer = new StringWriter();
            writer.WriteLine( "using System;" );
            writer.WriteLine( "using System.Data;" );
            writer.WriteLine( "using System.Collections.Generic;" );
            writer.WriteLine( "using System.Collections;" );
            writer.WriteLine( "using PellaZo.ORM;" );
            writer.WriteLine( "namespace " + nameSpace );
            writer.WriteLine( "{" );
            foreach( PellaZo.ORM.DOM.ORMTypeInfo t in types )
            {
                writer.WriteLine( "" );
                writer.WriteLine( "" );
                writer.WriteLine( GenerateClassCode( context , t ,referenceTypes ) );
            }
            writer.WriteLine( "}" );
            return writer.ToString();
        }

        /// <summary>
        /// Emits a subclass of ORMTypeMappingHelper for one mapped type. It reads rows without
        /// reflection, builds commands, and, when a property is delay-loaded, wraps the type in a
        /// _Temp subclass that loads related records on demand.
        /// </summary>
        public static string GenerateClassCode( ORMContext context , PellaZo.ORM.DOM.ORMTypeInfo type, List<Type> referenceTypes)
        {
            // The reflection-based helper is used only at generation time, to compute command
            // texts and to prepare commands whose content is then written out as literals.
            PellaZo.ORM.DOM.ReflectionORMTypeMappingHelper helper = new PellaZo.ORM.DOM.ReflectionORMTypeMappingHelper( type );

            // Adds the mapped type to referenceTypes when a list is supplied and the type is not
            // already in it, so the list holds no duplicates.
            if( !( referenceTypes == null || referenceTypes.Contains( type.InstanceType ) ) )
            {
                referenceTypes.Add( type.InstanceType );
            }

            string instanceTypeFullName = ToTypeNameCode( type.InstanceType , true );
            // The short name forms the generated class names: for a type Shop.Order the helper
            // becomes OrderORMTypeMappingHelper and the delay-load subclass Order_Temp. The full
            // name is used for casts and typeof.
            string instanceTypeName = ToTypeNameCode( type.InstanceType , false );

            // A single delay-load property switches the whole output to the _Temp subclass: it
            // changes InstanceType, CreateInstance and the start of FillInstance, and adds the
            // nested class at the end.
            bool existDelayLoadProperties = false;
            foreach( PellaZo.ORM.DOM.ORMPropertyInfo pi in type.Properties )
            {
                if( pi.DelayLoad )
                {
                    existDelayLoadProperties = true;
                    break;
                }
            }

            StringWriter writer = new StringWriter();
            // The base class is named through typeof(...).FullName, so the emitted declaration is
            // fully qualified.
            writer.WriteLine( "public class " + instanceTypeName + "ORMTypeMappingHelper : " + typeof( PellaZo.ORM.DOM.ORMTypeMappingHelper ).FullName );
            writer.WriteLine( "{" );


            writer.WriteLine( "    public " + instanceTypeName + "ORMTypeMappingHelper()" );
            writer.WriteLine( "    {" );
            writer.WriteLine( "" );
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );

            // The emitted SupportDelayLoad returns true for every generated helper, whether or not
            // the type has delay-load properties.
            writer.WriteLine( "    public override bool SupportDelayLoad" );
            writer.WriteLine( "    {" );
            writer.WriteLine( "        get" );
            writer.WriteLine( "        {" );
            writer.WriteLine( "            return true;" );
            writer.WriteLine( "        }" );
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );

            writer.WriteLine( "    public override Type InstanceType" );
            writer.WriteLine( "    {" );
            writer.WriteLine( "        get" );
            writer.WriteLine( "        {" );
            // With delay loading the engine is told that the runtime type is the nested _Temp
            // class, and CreateInstance below builds that class, so every object created through
            // this helper has the overriding getters.
            if( existDelayLoadProperties )
            {
                writer.WriteLine( "            return typeof(" + instanceTypeName + "_Temp);" );
            }
            else
            {
                writer.WriteLine( "            return typeof(" + instanceTypeFullName + " );" );
            }
            writer.WriteLine( "        }" );
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );

            writer.WriteLine( "    public override object CreateInstance()" );
            writer.WriteLine( "    {" );
            if( existDelayLoadProperties )
            {
                writer.WriteLine( "        return new " + instanceTypeName + "_Temp();" );
            }
            else
            {
                writer.WriteLine( "        return new " + instanceTypeFullName + "();" );
            }
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );
            writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );
            writer.WriteLine( "" );
            // The emitted FillInstance walks the reader's columns by position and dispatches on
            // the column name. relationValues may be null, and every emitted use of it checks for
            // that first.
            writer.WriteLine( "    public override bool FillInstance(ORMContext context, IDataReader reader, object instance, List<RelationPropertyValue> relationValues)" );
            writer.WriteLine( "    {" );
            writer.WriteLine( "        " + instanceTypeFullName + " obj = (" + instanceTypeFullName + ")instance;" );
            if( existDelayLoadProperties )
            {
                writer.WriteLine( "        if (instance is " + instanceTypeName + "_Temp )" );
                writer.WriteLine( "        {" );
                writer.WriteLine( "            " + instanceTypeName + "_Temp temp = (" + instanceTypeName + "_Temp )instance;" );
                // _Work gives the lazy getters the engine to query; an object not filled here
                // keeps _Work null, and its getters then only return the base value.
                writer.WriteLine( "            temp._Work = context.Framework;" );
                writer.WriteLine( "        }" );
            }
            writer.WriteLine( "" );
            writer.WriteLine( "        int fieldCount = reader.FieldCount;" );
            // The delay-load switch is read from configuration on every FillInstance call, so it
            // can differ from the generation-time state that produced the _Temp class.
            writer.WriteLine( "        bool enableDelayLoad = context.Framework.Config.EnableDelayLoad;" );
            writer.WriteLine( "        for (int iCount = 0; iCount < fieldCount; iCount++)" );
            writer.WriteLine( "        {" );
            writer.WriteLine( "            string name = reader.GetName(iCount);" );
            // Column names are trimmed and lower-cased before matching, the same normalisation
            // applied to the case labels written below, so matching ignores case and surrounding
            // spaces.
            writer.WriteLine( "            name = name.Trim().ToLower();" );
            writer.WriteLine( "            switch (name)" );
            writer.WriteLine( "            {" );

            // Groups properties by database field name, each key holding an ArrayList of
            // properties. A property is listed under its runtime field name and under each of its
            // two comparability field names that Util.HasContent accepts, so it can appear under
            // up to three fields. A field shared by several properties yields one case block that
            // sets them all.
            Hashtable fieldPropertyMappings = new Hashtable();

            foreach( PellaZo.ORM.DOM.ORMPropertyInfo pi in type.Properties )
            {
                string fieldName = pi.RuntimeDBFieldName;
                if( Util.HasContent( fieldName ) )
                {
                    // The first property met for a field creates its list; later ones are appended
                    // in the order of type.Properties.
                    ArrayList propertys = (ArrayList)fieldPropertyMappings[fieldName];
                    if( propertys == null )
                    {
                        propertys = new ArrayList();
                        fieldPropertyMappings[fieldName] = propertys;
                    }
                    propertys.Add( pi );
                }

                fieldName = pi.ComparabilityDBFieldName;
                if( Util.HasContent( fieldName ) )
                {
                    ArrayList propertys = (ArrayList)fieldPropertyMappings[fieldName];
                    if( propertys == null )
                    {
                        propertys = new ArrayList();
                        fieldPropertyMappings[fieldName] = propertys;
                    }
                    propertys.Add( pi );
                }

                fieldName = pi.ComparabilityDBFieldName2;
                if( Util.HasContent( fieldName ) )
                {
                    ArrayList propertys = (ArrayList)fieldPropertyMappings[fieldName];
                    if( propertys == null )
                    {
                        propertys = new ArrayList();
                        fieldPropertyMappings[fieldName] = propertys;
                    }
                    propertys.Add( pi );
                }
            }


            // Hashtable enumeration order is not defined, so the order of case blocks can vary
            // between runs; the switch behaves the same either way.
            foreach( string fieldName in fieldPropertyMappings.Keys )
            {
                writer.WriteLine( "                case \"" + fieldName.Trim().ToLower() + "\":" );
                writer.WriteLine( "                {" );
                ArrayList propertys = (ArrayList)fieldPropertyMappings[fieldName];
                foreach( PellaZo.ORM.DOM.ORMPropertyInfo pi in propertys )
                {
                    // Relation properties are never assigned here; their raw column value is
                    // either parked for a lazy getter or queued in relationValues for the caller
                    // to resolve.
                    if( pi.HasRelation )
                    {
                        if( pi.DelayLoad )
                        {
                            PellaZo.ORM.DOM.ORMRelationInfo relation = pi.Relation;
                            writer.WriteLine( "                    if( enableDelayLoad )" );
                            writer.WriteLine( "                    {" );
                            // Only one-to-one and key-list relations whose parent property is this
                            // property get a DBValue_ field, so only they store the raw value for
                            // the getter. The emitted cast expects the _Temp instance that
                            // CreateInstance returns.
                            if( relation.RuntimeStyle == ORMRelationStyle.OneToManyWithKeyList || relation.RuntimeStyle == ORMRelationStyle.OneToOne )
                            {
                                if( relation.ParentProperty == pi )
                                {
                                    writer.WriteLine( "                        ( ( " + instanceTypeName + "_Temp ) obj).DBValue_" + relation.ParentProperty.Name + " = reader.GetValue( iCount ) ;" );
                                }
                            }
                            writer.WriteLine( "                    }" );
                            // When delay loading is switched off at runtime, a delay-load property
                            // falls back to the same queueing as a relation loaded at once.
                            writer.WriteLine( "                    else" );
                            writer.WriteLine( "                    {" );
                            writer.WriteLine( "                        if( relationValues != null )relationValues.Add( new RelationPropertyValue( instance , this.ORMType.Properties[\"" + pi.Name + "\"] , reader.GetValue( iCount ) ));" );
                            writer.WriteLine( "                    }" );
                        }
                        else
                        {
                            // Each queued RelationPropertyValue carries the instance, the property
                            // description looked up by name in this.ORMType.Properties, and the
                            // raw column value.
                            writer.WriteLine( "                   if( relationValues != null )relationValues.Add( new RelationPropertyValue( instance , this.ORMType.Properties[\"" + pi.Name + "\"] , reader.GetValue( iCount ) ));" );
                        }
                    }
                    else
                    {
                        Type propertyType = pi.PropertyType;
                        // Enums are converted by DBValueToEnum with the target type, and the enum
                        // type is collected into referenceTypes on the same terms as the instance
                        // type.
                        if( propertyType.IsEnum )
                        {
                            if( !( referenceTypes == null || referenceTypes.Contains( propertyType ) ) )
                            {
                                referenceTypes.Add( propertyType );
                            }
                            // Example: an enum property Status of type Shop.OrderStatus emits
                            // obj.Status = (Shop.OrderStatus ) DBValueToEnum( reader.GetValue(
                            // iCount ) , typeof( Shop.OrderStatus ));.
                            writer.WriteLine( "                    obj." + pi.Name + " = (" + ToTypeNameCode( propertyType , true ) + " ) DBValueToEnum( reader.GetValue( iCount ) , typeof( " + ToTypeNameCode( propertyType , true ) + " ));" );
                        }
                        else
                        {
                            string writeFunctionName = null;
                            // The converter name is the CLR type name: int gives DBValueToInt32,
                            // DateTime gives DBValueToDateTime and string gives DBValueToString,
                            // while byte[] maps to DBValueToBinary.
                            if( propertyType.IsPrimitive || propertyType.Equals( typeof( string ) ) || propertyType.Equals( typeof( decimal ) ) || propertyType.Equals( typeof( DateTime ) ) )
                            {
                                writeFunctionName = propertyType.Name;
                            }
                            else if( propertyType.Equals( typeof( byte[] ) ) )
                            {
                                writeFunctionName = "Binary";
                            }
                            if( pi.PropertyType.Equals( typeof( byte[] ) ) )
                            {
                                writeFunctionName = "Binary";
                            }
                            // Any other property type, such as Guid or a nullable type, has no
                            // converter, and generation stops with NotSupportedException naming
                            // Type.Property.
                            if( writeFunctionName == null )
                            {
                                throw new NotSupportedException( instanceTypeFullName + "." + pi.Name );
                            }
                            // The property's Format is passed as a literal, or as the null literal
                            // when it has none.
                            writer.WriteLine( "                    obj." + pi.Name + " = DBValueTo" + writeFunctionName + " ( reader.GetValue( iCount ) , " + ToStringValueCode( pi.Format ) + " );" );
                        }
                    }
                }
                writer.WriteLine( "                }" );
                writer.WriteLine( "                break;" );
            }

            writer.WriteLine( "            }//switch" );
            writer.WriteLine( "        }//for" );
            writer.WriteLine( "" );
            writer.WriteLine( "        return true;" );
            writer.WriteLine( "    }//" );
            writer.WriteLine( "" );
            writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );

            writer.WriteLine( "    public override string GetPropertyCommandText(string propertyName)" );
            writer.WriteLine( "    {" );
            writer.WriteLine( "        if (propertyName == null || propertyName.Trim().Length == 0)" );
            writer.WriteLine( "        {" );
            writer.WriteLine( "            return null;" );
            writer.WriteLine( "        }" );
            writer.WriteLine( "        switch (propertyName.Trim().ToLower())" );
            writer.WriteLine( "        {" );

            foreach( PellaZo.ORM.DOM.ORMPropertyInfo pi in type.Properties )
            {
                // Command texts are computed now by the reflection helper and baked in as
                // literals; properties without one get no case and fall through to return null.
                string cmdText = helper.GetPropertyCommandText( pi.Name );
                if( Util.HasContent( cmdText ) )
                {
                    // The lookup is case-insensitive because the labels are lower-cased property
                    // names and the emitted switch lower-cases its argument.
                    writer.WriteLine( "       case \"" + pi.Name.ToLower() + "\": return " + ToStringValueCode( cmdText ) + " ;" );
                }
            }
            writer.WriteLine( "        }" );
            writer.WriteLine( "        return null;" );
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );
            writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );

            writer.WriteLine( "    public override object GetDBValue(IDataReader reader, string propertyName)" );
            writer.WriteLine( "    {" );
            writer.WriteLine( "        if (propertyName == null || propertyName.Trim().Length == 0)" );
            writer.WriteLine( "        {" );
            writer.WriteLine( "            return DBNull.Value;" );
            writer.WriteLine( "        }" );
            writer.WriteLine( "        switch (propertyName.Trim().ToLower())" );
            writer.WriteLine( "        {" );

            foreach( PellaZo.ORM.DOM.ORMPropertyInfo pi in type.Properties )
            {
                // Relation properties get no case, so GetDBValue returns DBNull.Value for them,
                // just as for unknown names.
                if( pi.HasRelation == false )
                {
                    // InnerGetDBValue receives the runtime field name and both comparability names
                    // as literals; an absent name becomes the null literal.
                    writer.WriteLine( "            case  \"" + pi.Name.Trim().ToLower() + "\": return InnerGetDBValue( reader , " + ToStringValueCode( pi.RuntimeDBFieldName ) + " , " + ToStringValueCode( pi.ComparabilityDBFieldName ) + " , " + ToStringValueCode( pi.ComparabilityDBFieldName2 ) + " );" );
                }
            }

            writer.WriteLine( "        }" );
            writer.WriteLine( "        return DBNull.Value;" );
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );
            writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );

            writer.WriteLine( "    public override object GenerateID(ORMContext context)" );
            writer.WriteLine( "    {" );
            // Without a key property or an ID rule the emitted method throws NotSupportedException
            // when it is called; generation itself continues.
            if( type.KeyProperty == null || type.KeyProperty.IDGenerate == null )
            {
                writer.WriteLine( "     throw new NotSupportedException( " + ToStringValueCode( instanceTypeFullName + ".GenerateID" ) + ");" );
            }
            else
            {
                PellaZo.ORM.DOM.ORMPropertyInfo pi = type.KeyProperty;
                switch( pi.IDGenerate.Style )
                {
                    case ORMIDGenerateStyle.CurrentTime:
                        // CurrentTime with a format returns the time as formatted text, so a
                        // format of yyyyMMddHHmmss gives a 14-digit string; without a format the
                        // DateTime value itself is returned.
                        if( Util.HasContent( pi.IDGenerate.Format ) )
                        {
                            writer.WriteLine( "      return DateTime.Now.ToString( " + ToStringValueCode( pi.IDGenerate.Format ) + ");" );
                        }
                        else
                        {
                            writer.WriteLine( "      return DateTime.Now ;" );
                        }
                        break;
                    case ORMIDGenerateStyle.Custom:
                        // Custom emits a method that returns null.
                        writer.WriteLine( "      return null ;" );
                        break;
                    case ORMIDGenerateStyle.GUID:
                        // GUID with a format returns text from Guid.ToString with that format;
                        // without one, a string key gets the default text form and any other key
                        // type gets the Guid value.
                        if( Util.HasContent( pi.IDGenerate.Format ) )
                        {
                            writer.WriteLine( "      return Guid.NewGuid().ToString( " + ToStringValueCode( pi.IDGenerate.Format ) + ");" );
                        }
                        else
                        {
                            if( pi.PropertyType.Equals( typeof( string ) ) )
                            {
                                writer.WriteLine( "      return Guid.NewGuid().ToString() ;" );
                            }
                            else
                            {
                                writer.WriteLine( "      return Guid.NewGuid() ;" );
                            }
                        }
                        break;
                    case ORMIDGenerateStyle.Increase:
                        // Increasing keys are taken from the engine, keyed by table name and key
                        // column name.
                        writer.WriteLine( "         return context.Framework.GenerateIncreaseID( context, " + ToStringValueCode( type.TableName ) + " , " + ToStringValueCode( pi.RuntimeDBFieldName ) + " );" );
                        break;
                }
            }
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );
            writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );

            writer.WriteLine( "    public override object GetKeyValue(object instance)" );
            writer.WriteLine( "    {" );
            // As with GenerateID, a type without a key property still generates, and the emitted
            // method throws when called.
            if( type.KeyProperty == null )
            {
                writer.WriteLine( "     throw new NotSupportedException( " + ToStringValueCode( instanceTypeFullName + ".GetKeyValue" ) + ");" );
            }
            else
            {
                // The key property is read directly after casting the instance to the mapped type.
                writer.WriteLine( "     return (( " + instanceTypeFullName + ") instance)." + type.KeyProperty.Name + ";" );
            }
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );
            writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );

            writer.WriteLine( "    public override object GetPropertyValue(object instance, string propertyName)" );
            writer.WriteLine( "    {" );
            // Both emitted accessors reject a null or blank property name and a null instance with
            // ArgumentNullException, and throw NotSupportedException for a name with no case.
            writer.WriteLine( "        if (propertyName == null || propertyName.Trim().Length == 0)" );
            writer.WriteLine( "        {" );
            writer.WriteLine( "            throw new ArgumentNullException(\"propertyName\");" );
            writer.WriteLine( "        }" );
            writer.WriteLine( "        if (instance == null)" );
            writer.WriteLine( "        {" );
            writer.WriteLine( "            throw new ArgumentNullException(\"instance\");" );
            writer.WriteLine( "        }" );
            writer.WriteLine( "        " + instanceTypeFullName + " obj = (" + instanceTypeFullName + ")instance;" );
            writer.WriteLine( "        switch (propertyName.Trim().ToLower())" );
            writer.WriteLine( "        {" );
            // Every mapped property gets a case, relation properties included; a value type is
            // returned boxed.
            foreach( PellaZo.ORM.DOM.ORMPropertyInfo pi in type.Properties )
            {
                writer.WriteLine( "            case \"" + pi.Name.ToLower() + "\" : return obj." + pi.Name + ";" );
            }
            writer.WriteLine( "            default:" );
            writer.WriteLine( "                throw new NotSupportedException(propertyName);" );
            writer.WriteLine( "        }" );
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );
            writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );

            writer.WriteLine( "    public override void SetPropertyValue(object instance, string propertyName, object Value)" );
            writer.WriteLine( "    {" );
            writer.WriteLine( "        if (propertyName == null || propertyName.Trim().Length == 0)" );
            writer.WriteLine( "        {" );
            writer.WriteLine( "            throw new ArgumentNullException(\"propertyName\");" );
            writer.WriteLine( "        }" );
            writer.WriteLine( "        if (instance == null)" );
            writer.WriteLine( "        {" );
            writer.WriteLine( "            throw new ArgumentNullException(\"instance\");" );
            writer.WriteLine( "        }" );
            writer.WriteLine( "        " + instanceTypeFullName + " obj = (" + instanceTypeFullName + ")instance;" );
            writer.WriteLine( "        switch (propertyName.Trim().ToLower())" );
            writer.WriteLine( "        {" );
            foreach( PellaZo.ORM.DOM.ORMPropertyInfo pi in type.Properties )
            {
                // Picks how the emitted setter converts the untyped Value. The listed primitives,
                // decimal, DateTime and string use Convert methods, so compatible input such as
                // the string 12 for an int property becomes 12; Guid, byte[] and any other type
                // are cast directly, which needs Value to be of that type already.
                Type propertyType = pi.PropertyType;
                string convertExpression = null;
                if( propertyType.Equals( typeof( bool ) ) )
                {
                    convertExpression = "Convert.ToBoolean( Value )";
                }
                else if( propertyType.Equals( typeof( byte ) ) )
                {
                    convertExpression = "Convert.ToByte( Value )";
                }
                else if( propertyType.Equals( typeof( char ) ) )
                {
                    convertExpression = "Convert.ToChar( Value )";
                }
                else if( propertyType.Equals( typeof( DateTime ) ) )
                {
                    convertExpression = "Convert.ToDateTime( Value )";
                }
                else if( propertyType.Equals( typeof( decimal ) ) )
                {
                    convertExpression = "Convert.ToDecimal( Value )";
                }
                else if( propertyType.Equals( typeof( double ) ) )
                {
                    convertExpression = "Convert.ToDouble( Value )";
                }
                else if( propertyType.IsEnum )
                {
                    // Enums pass through Convert.ToInt32 and a cast, so a stored 2 or "2" becomes
                    // the enum member with value 2.
                    convertExpression = "(" + ToTypeNameCode( propertyType , true ) + ")Convert.ToInt32( Value )";
                }
                else if( propertyType.Equals( typeof( Guid ) ) )
                {
                    convertExpression = "(System.Guid) Value ";
                }
                else if( propertyType.Equals( typeof( short ) ) )
                {
                    convertExpression = "Convert.ToInt16( Value )";
                }
                else if( propertyType.Equals( typeof( int ) ) )
                {
                    convertExpression = "Convert.ToInt32( Value )";
                }
                else if( propertyType.Equals( typeof( long ) ) )
                {
                    convertExpression = "Convert.ToInt64( Value )";
                }
                else if( propertyType.Equals( typeof( sbyte ) ) )
                {
                    convertExpression = "Convert.ToSByte( Value )";
                }
                else if( propertyType.Equals( typeof( float ) ) )
                {
                    convertExpression = "Convert.ToSingle( Value )";
                }
                else if( propertyType.Equals( typeof( string ) ) )
                {
                    convertExpression = "Convert.ToString( Value )";
                }
                else if( propertyType.Equals( typeof( ushort ) ) )
                {
                    convertExpression = "Convert.ToUInt16( Value)";
                }
                else if( propertyType.Equals( typeof( uint ) ) )
                {
                    convertExpression = "Convert.ToUInt32( Value )";
                }
                else if( propertyType.Equals( typeof( ulong ) ) )
                {
                    convertExpression = "Convert.ToUInt64( Value )";
                }
                else if( propertyType.Equals( typeof( byte[] ) ) )
                {
                    convertExpression = "( byte[] ) Value";
                }
                else
                {
                    // Related objects, collections and any type not listed above are cast
                    // directly.
                    convertExpression = "( " + ToTypeNameCode( propertyType , true ) + " ) Value ";
                }

                writer.WriteLine( "          case \"" + pi.Name.ToLower() + "\":" );
                writer.WriteLine( "                obj." + pi.Name + " = " + convertExpression + ";" );
                writer.WriteLine( "                break;" );
            }
            writer.WriteLine( "            default:" );
            writer.WriteLine( "                throw new NotSupportedException(propertyName);" );
            writer.WriteLine( "        }" );
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );
            writer.WriteLine( "" );

            // A fresh command becomes the context's Command, and the preparation calls below fill
            // it through the context; WriteCommandCode reads it back through dbCommand, which is
            // the same object.
            ORMDBCommand dbCommand = new ORMDBCommand();
            context.Command= dbCommand;

            // ForGenerateCode is set before any preparation call, and WriteCommandCode then casts
            // each prepared parameter Value to ORMPropertyInfo.
            context.ForGenerateCode = true;

            writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );
            writer.WriteLine( "    public override bool PrepareDeleteCommand(ORMContext context, object instance)" );
            writer.WriteLine( "    {" );
            writer.WriteLine( "        " + instanceTypeFullName + " obj = (" + instanceTypeFullName + ")instance;" );

            // The emitted Clear runs at each runtime call, while the Clear on the next line
            // empties the generation-time command before the helper prepares it.
            writer.WriteLine( "        context.Command.Parameters.Clear();" );
            dbCommand.Parameters.Clear();
            // No instance is passed, since only the command shape is needed; the emitted
            // parameters read their values from obj at runtime.
            helper.PrepareDeleteCommand( context , null );
            // currentPropertyName is null, so no parameter reads a DBValue_ field, and relation
            // keys are read through the related object.
            WriteCommandCode( writer , dbCommand , "context.Command" , "obj" , null );
            writer.WriteLine( "        return true;" );

            writer.WriteLine( "    }" );
            writer.WriteLine( "" );
            writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );
            writer.WriteLine( "    public override bool PrepareInsertCommand(ORMContext context, object instance)" );
            writer.WriteLine( "    {" );
            writer.WriteLine( "        " + instanceTypeFullName + " obj = (" + instanceTypeFullName + ")instance;" );
            writer.WriteLine( "        context.Command.Parameters.Clear();" );
            dbCommand.Parameters.Clear();
            helper.PrepareInsertCommand( context , null );
            WriteCommandCode( writer , dbCommand , "context.Command" , "obj" , null );
            writer.WriteLine( "        return true;" );
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );
            writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );
            writer.WriteLine( "    public override bool PrepareUpdateCommand(ORMContext context, object instance)" );
            writer.WriteLine( "    {" );
            writer.WriteLine( "        " + instanceTypeFullName + " obj = ( " + instanceTypeFullName + ")instance;" );
            writer.WriteLine( "        context.Command.Parameters.Clear();" );
            context.ForGenerateCode = true;

            // The update command is prepared the same way and written with the same parameter
            // rules as delete and insert.
            helper.PrepareUpdateCommand( context , null );
            WriteCommandCode( writer , dbCommand , "context.Command" , "obj" , null );
            writer.WriteLine( "        return true;" );
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );
            writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );
            writer.WriteLine( "    public override string SelectCommandText" );
            writer.WriteLine( "    {" );
            writer.WriteLine( "        get" );
            writer.WriteLine( "        {" );
            // The select text is fixed at generation time.
            writer.WriteLine( "            return " + ToStringValueCode( helper.SelectCommandText ) + ";" );
            writer.WriteLine( "        }" );
            writer.WriteLine( "    }" );
            writer.WriteLine( "" );






            if( existDelayLoadProperties )
            {
                writer.WriteLine( "////////////////////////////////////////////////////////////////////////////////" );
                writer.WriteLine( "    [Serializable()]" );
                // The subclass is nested inside the helper and derives from the mapped type, so
                // the emitted overrides need each delay-load property to be overridable in that
                // type.
                writer.WriteLine( "    public class " + instanceTypeName + "_Temp : " + ToTypeNameCode( type.InstanceType , true ) );
                writer.WriteLine( "    {" );
                writer.WriteLine( "        public " + instanceTypeName + "_Temp()" );
                writer.WriteLine( "        {" );
                writer.WriteLine( "        }" );
                writer.WriteLine( "" );

                writer.WriteLine( "        [System.ComponentModel.Browsable(false)]" );
                writer.WriteLine( "        [System.Xml.Serialization.XmlIgnore()]" );
                // _Work is hidden from property grids and excluded from XML and binary
                // serialization, so a deserialized object has no engine and its getters stop
                // loading.
                writer.WriteLine( "        [NonSerialized()]" );
                writer.WriteLine( "        internal ORMEngine _Work = null;" );
                writer.WriteLine( "" );

                // One overriding property is written for each delay-load property, in the order of
                // type.Properties.
                foreach( PellaZo.ORM.DOM.ORMPropertyInfo pi in type.Properties )
                {
                    if( pi.DelayLoad )
                    {
                        writer.WriteLine( "" );
                        PellaZo.ORM.DOM.ORMRelationInfo relation = pi.Relation;
                        Type propertyType = pi.PropertyType;

                        // A DBValue_ field, which FillInstance fills with the raw column value,
                        // exists only for one-to-one and key-list relations whose parent property
                        // is this property.
                        bool existDBValueProperty = false;
                        if( relation != null )
                        {
                            if( relation.RuntimeStyle == ORMRelationStyle.OneToManyWithKeyList || relation.RuntimeStyle == ORMRelationStyle.OneToOne )
                            {
                                if( relation.ParentProperty == pi )
                                {
                                    writer.WriteLine( "        internal object DBValue_" + pi.Name + " = null;" );
                                    existDBValueProperty = true;
                                }
                            }
                        }

                        writer.WriteLine( "        /// <summary>" );
                        writer.WriteLine( "        /// Handle delay load" );
                        writer.WriteLine( "        /// </summary>" );
                        // EditorBrowsable Never keeps the override out of editor member lists,
                        // while the base property stays visible.
                        writer.WriteLine( "        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]" );
                        writer.WriteLine( "        public override " + ToTypeNameCode( propertyType , true ) + " " + pi.Name );
                        writer.WriteLine( "        {" );
                        writer.WriteLine( "            get" );
                        writer.WriteLine( "            {" );
                        if( existDBValueProperty )
                        {
                            // Loading happens only when the base value is still null, an engine is
                            // attached and, where a DBValue_ field exists, it holds something
                            // other than null or DBNull. Example: a row with a NULL foreign key
                            // stores DBNull, so the getter returns null without a query.
                            writer.WriteLine( "                if (base." + pi.Name + " == null && this._Work != null && this.DBValue_" + pi.Name + " != null && DBNull.Value.Equals( this.DBValue_" + pi.Name + " ) == false )" );
                        }
                        else
                        {
                            writer.WriteLine( "                if (base." + pi.Name + " == null && this._Work != null )" );
                        }
                        writer.WriteLine( "                {" );

                        string commandText = pi.CommandText;

                        // A plain one-to-many relation is loaded by example: a new element object
                        // gets its child property pointed at this object or at this object's
                        // parent property value, and the engine reads every element matching that
                        // one property.
                        if( relation != null && relation.RuntimeStyle == ORMRelationStyle.OneToMany )
                        {
                            Type elementType = CollectionTypeHelper.GetElementType( propertyType );
                            writer.WriteLine( "" );
                            writer.WriteLine( "                    " + ToTypeNameCode( elementType , true ) + " conditionInstance = new " + ToTypeNameCode( elementType , true ) + "();" );
                            if( relation.ChildProperty != null )
                            {
                                // When the child property is typed as the mapped type, it holds
                                // the parent object itself; otherwise it holds the value of the
                                // parent property.
                                if( relation.ChildProperty.PropertyType.Equals( type.InstanceType ) )
                                {
                                    writer.WriteLine( "                    conditionInstance." + relation.ChildProperty.Name + " = this;" );
                                }
                                else
                                {
                                    writer.WriteLine( "                    conditionInstance." + relation.ChildProperty.Name + " = this." + relation.ParentProperty.Name + " ;" );
                                }
                            }
                            else
                            {
                                // Without a child property there is nothing to match on, so
                                // generation stops with NotSupportedException.
                                throw new NotSupportedException( instanceTypeFullName + "." + pi.Name + " Delay load" );
                            }
                            writer.WriteLine( "" );
                            writer.WriteLine( "                    Array list = this._Work.ReadInstancesByCondition(" );
                            writer.WriteLine( "                        conditionInstance," );
                            // Only the child property is named as the condition, so other values
                            // set on the new element object do not filter.
                            writer.WriteLine( "                        new string[] { " + ToStringValueCode( relation.ChildProperty.Name ) + " });" );
                            writer.WriteLine( "" );
                            // The engine returns an Array whose items are copied into a new
                            // instance of the property's collection type, which needs a
                            // parameterless constructor and an Add method. The result is stored in
                            // the base property, so later reads skip loading.
                            writer.WriteLine( "                    " + ToTypeNameCode( propertyType , true ) + " result = new " + ToTypeNameCode( propertyType , true ) + "();" );
                            writer.WriteLine( "" );
                            writer.WriteLine( "                    foreach (" + ToTypeNameCode( elementType , true ) + " item in list)" );
                            writer.WriteLine( "                    {" );
                            writer.WriteLine( "                        result.Add(item);" );
                            writer.WriteLine( "                    }" );
                            writer.WriteLine( "" );
                            writer.WriteLine( "                    base." + pi.Name + " = result;" );
                        }
                        else if( relation != null && relation.RuntimeStyle == ORMRelationStyle.OneToManyWithKeyList )
                        {
                            // For a key-list relation the property's query is prepared now through
                            // FillDBCommand into the context's command, and written out as code
                            // that rebuilds it in a local variable.
                            Type elementType = CollectionTypeHelper.GetElementType( propertyType );
                            string cmdText = helper.GetPropertyCommandText( pi.Name );
                            helper.FillDBCommand( context , cmdText , null , pi.Name ,pi);
                            writer.WriteLine( "                    " + typeof( ORMDBCommand ).FullName + " command = new " + typeof( ORMDBCommand ).FullName + "();" );
                            // Passing this and the property name makes the parameter for this
                            // property read DBValue_, avoiding a call to the getter being defined.
                            WriteCommandCode( writer , context.Command , "command" , "this" , pi.Name );
                            writer.WriteLine( "                    Array list = this._Work.ReadInstances( command , typeof( " + ToTypeNameCode( elementType , true ) + " ));" );
                            writer.WriteLine( "                    " + ToTypeNameCode( propertyType , true ) + " result = new " + ToTypeNameCode( propertyType , true ) + "();" );
                            writer.WriteLine( "" );
                            writer.WriteLine( "                    foreach (" + ToTypeNameCode( elementType , true ) + " item in list)" );
                            writer.WriteLine( "                    {" );
                            writer.WriteLine( "                        result.Add(item);" );
                            writer.WriteLine( "                    }" );
                            writer.WriteLine( "" );
                            writer.WriteLine( "                    base." + pi.Name + " = result;" );
                        }
                        else if( relation != null && relation.RuntimeStyle == ORMRelationStyle.OneToOne )
                        {
                            // A one-to-one relation reads a single object of the property type by
                            // the raw key kept in DBValue_.
                            writer.WriteLine( "                    base." + pi.Name + " = ( " + ToTypeNameCode( pi.PropertyType , true ) + " )this._Work.ReadInstance( typeof( " + ToTypeNameCode( pi.PropertyType , true ) + ") , this.DBValue_" + pi.Name + ");" );
                        }
                        writer.WriteLine( "                }" );
                        // For any other relation style the load block is empty, and the getter
                        // just returns the base value.
                        writer.WriteLine( "                return base." + pi.Name + ";" );
                        writer.WriteLine( "            }" );
                        writer.WriteLine( "            set" );
                        writer.WriteLine( "            {" );
                        writer.WriteLine( "                base." + pi.Name + " = value;" );
                        // Assigning the property sets DBValue_ to DBNull.Value when this property
                        // is the relation's parent, so the assigned value is not later replaced by
                        // a load; for example, setting it to null keeps it null.
                        if( relation.ParentProperty == pi )
                        {
                            writer.WriteLine( "                this.DBValue_" + pi.Name + " = DBNull.Value ;" );
                        }
                        writer.WriteLine( "            }" );
                        writer.WriteLine( "        }" );
                    }
                }
                writer.WriteLine( "    }//public class TempClass" );
            }

            writer.WriteLine( "" );
            writer.WriteLine( "}//public class Helper" );
            return writer.ToString();
        }

        /// <summary>
        /// Builds source for a class with one static method per template, taking each key of
        /// templateCodes as the method name and its value as the template text; the method bodies
        /// come from AnalyseTemplate and call Writer.Write.
        /// </summary>
        private string AnalyseTemplates( Hashtable templateCodes , string nameSpace , string typeName )
        {
            StringBuilder sbCode = new StringBuilder();
            sbCode.AppendLine( "using System;" );
            sbCode.AppendLine( "using System.Collections ;" );
            sbCode.AppendLine( "using System.Text;" );

            sbCode.AppendLine( "namespace " + nameSpace );
            sbCode.AppendLine( "{" );
            sbCode.AppendLine( "  public class " + typeName );
            sbCode.AppendLine( "  {" );

            foreach( string name in templateCodes.Keys )
            {
                // Hashtable key order is not defined, so the order of methods in the output can
                // vary.
                sbCode.AppendLine( "public static " + name + "( )" );
                sbCode.AppendLine( "{" );
                string functionBodyCode = this.AnalyseTemplate( (string) templateCodes[ name ] );
                sbCode.AppendLine( functionBodyCode );
                sbCode.AppendLine( "}" );
            }

            sbCode.AppendLine( "  }" );
            sbCode.AppendLine( "}" );

            return sbCode.ToString();
        }

        /// <summary>
        /// Translates one template into statement code. Text outside &lt;% %&gt; becomes
        /// Writer.Write calls with escaped literals; &lt;%= expr %&gt; becomes Writer.Write(expr),
        /// a block starting with @ produces nothing, and any other block is copied as raw code.
        /// Example: a&lt;%=x%&gt;b splits into a, =x and b and yields Writer.Write("a");
        /// Writer.Write(x); Writer.Write("b");. Null input returns null.
        /// </summary>
        private string AnalyseTemplate( string templateCode )
        {
            if( templateCode == null )
            {
                return null;
            }

            // Empty items are kept, so the result alternates static text at even positions and
            // code at odd positions, with an empty string where two blocks touch.
            string[] items = AnalyseVariableString( templateCode , "<%" , "%>" , true );
            StringBuilder sbCode = new StringBuilder();

            for( int iCount = 0 ; iCount < items.Length ; iCount ++ )
            {
                if( iCount % 2 == 0 )
                {
                    string staticText = items[ iCount ];
                    sbCode.AppendLine();
                    sbCode.Append( "Writer.Write(\"" );
                    // Escapes the same four characters as ToStringValueCode, with the backslash
                    // handled so that it is doubled.
                    foreach( char c in staticText )
                    {
                        if( c == '\\' )
                        {
                            sbCode.Append( "\\\\" );
                        }
                        else if( c == '\"' )
                        {
                            sbCode.Append( "\\\"" );
                        }
                        else if( c == '\r' )
                        {
                            sbCode.Append( "\\r" );
                        }
                        else if( c == '\n' )
                        {
                            sbCode.Append( "\\n" );
                        }
                        else
                        {
                            sbCode.Append( c );
                        }
                    }
                    sbCode.AppendLine( "\");" );
                }
                else
                {
                    string variableText = items[ iCount ];
                    // The @ test is made on the untrimmed text while the = test trims first, so a
                    // block starting with a space and then @ is copied as code.
                    if( variableText.StartsWith( "@" ) )
                    {
                        variableText = variableText.Substring( 1 ).Trim();
                    }
                    else if( variableText.Trim().StartsWith( "=" ) )
                    {
                        sbCode.AppendLine( "Writer.Write(" + variableText.Trim().Substring( 1 ) + ");" );
                    }
                    else
                    {
                        // Raw code is appended without a line break; the next static chunk still
                        // starts on a new line because its Writer.Write is preceded by AppendLine.
                        sbCode.Append( variableText );
                    }
                }
            }
            return sbCode.ToString();
        }


        /// <summary>
        /// 拆分可变长度字符串
        /// </summary>
        /// <param name="strText">包含可变长度字符串的文本</param>
        /// <param name="strHead">可变长度字符串的标识符</param>
        /// <param name="strEnd">可变长度字符串的结束符</param>
        /// <returns>可变长度字符串</returns>
        public static string[] AnalyseVariableString( string strText , string strHead , string strEnd , bool EnableEmptyItem )
        {
            // Null or empty text or markers leave nothing to split, and the text comes back as the
            // only item, which may be null.
            if( strText == null || strHead == null || strEnd == null || strHead.Length == 0 || strEnd.Length == 0 || strText.Length == 0 )
            {
                return new string[] { strText };
            }

            //获得标识符
            int start = strText.IndexOf( strHead );
            // Text with no head marker is returned whole as a single static item.
            if( start < 0 )
            {
                return new string[] { strText };
            }

            ArrayList items = new ArrayList();

            int textStart = 0 ;
            int end = 0 ;

            do
            {
                // The end marker is searched from one character past the current position, and it
                // counts only if it lies after that position.
                end = strText.IndexOf( strEnd , start + 1 );
                if( end > start )
                {
                    // LastIndexOfRange picks the last head between textStart and the end marker,
                    // so with repeated heads the innermost one opens the block. Example:
                    // x<%a<%b%>y gives the items x<%a, b and y, with the outer <% left in the
                    // static text.
                    start = LastIndexOfRange( strText , strHead , textStart , end );
                    if( start == -1 )
                    {
                        break;
                    }

                    // The block's inner length; for a<%=x%>b the head is at 1 and the end marker
                    // at 5, giving 5 - 1 - 2 = 2, the length of =x.
                    int textLength = end - start - strHead.Length;

                    // With empty items disallowed, an empty block such as <%%> stops the scan, and
                    // everything from textStart on is returned as one static item.
                    if( textLength == 0 && EnableEmptyItem == false )
                    {
                        break;
                    }

                    string variableName = strText.Substring( start + strHead.Length , textLength );

                    // An empty static item is added when a block directly follows the previous
                    // one, keeping the static and code alternation that AnalyseTemplate counts on.
                    if( textStart < start )
                    {
                        string staticText = strText.Substring( textStart , start - textStart );
                        items.Add( staticText );
                    }
                    else
                    {
                        items.Add( "" );
                    }

                    items.Add( variableName );
                    // Scanning resumes just after the end marker, and that point is also where the
                    // next static text begins.
                    start = end + strEnd.Length;

                    textStart = start;
                }
                else
                {
                    break;
                }
            }
            while (start >= 0 && start < strText.Length);

            // Text after the last block, or the whole remaining text after an early stop, becomes
            // the final static item.
            if( textStart < strText.Length )
                items.Add( strText.Substring( textStart ) );
            return (string[])items.ToArray( typeof( string ) );


        }

        /// <summary>
        /// 获得一个可以在字符串中找到的字符串，该字符串的从起始位置起始，但搜索的前面不能用结束位置截开。
        /// </summary>
        /// <param name="strText">要查找的字符串</param>
        /// <param name="strSearch">要查找子串</param>
        /// <param name="StartIndex">起始位置</param>
        /// <param name="EndIndex">终理位置</param>
        /// <returns>返回字符串的索引，找不到返回-1</returns>
        static private int LastIndexOfRange( string strText , string strSearch , int StartIndex , int EndIndex )
        {
            // Returns the start of the last occurrence of strSearch at or after StartIndex that
            // begins before EndIndex, or -1 when there is none from StartIndex on. The first match
            // is kept even if it lies at or past EndIndex; later matches replace it only while
            // they start before EndIndex. Example: searching <% in x<%a<%b%>y from 0 with an end
            // of 7 finds 1, then 4, and returns 4.
            if( strText == null )
                throw new ArgumentNullException( "strText" );
            if( strSearch == null )
                throw new ArgumentNullException( "strSearch" );

            int index = strText.IndexOf( strSearch , StartIndex );
            if( index == -1 )
                return -1;
            // Each round searches from a point that advances by the search length, so a match
            // found again is kept until the point passes it; the loop ends once no match starts
            // before EndIndex.
            StartIndex += strSearch.Length;

            while( true )
            {
                int nextIndex = strText.IndexOf( strSearch , StartIndex );
                if( nextIndex != -1 && nextIndex < EndIndex )
                {
                    index = nextIndex;
                    StartIndex += strSearch.Length;
                }
                else
                {
                    return index;
                }
            }
        }


    }
}
