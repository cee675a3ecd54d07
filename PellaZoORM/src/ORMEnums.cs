using System;

namespace PellaZo.ORM
{
    public enum DBValueType
    {
        Text,
        Integer,
        Numeric,
        Date,
        GUID,
        Binary
    }

    public enum CompareMethod
    {
        Equal,
        MoreThan,
        LessThan,
        Include,
        Exclude
    }

    public enum ORMBufferLevel
    {
        /// <summary>
        /// Do not using object buffer
        /// </summary>
        None,
        /// <summary>
        /// Specify the object buffer
        /// </summary>
        Specify,
        /// <summary>
        /// Buffer the every object reference
        /// </summary>
        Both,
        /// <summary>
        /// Buffer the object references within one operation
        /// </summary>
        PerOperation
    }

    /// <summary>
    /// Default and SQLServerStyle both prefix names with @; Anonymous uses no name.
    /// </summary>
    public enum ParameterStyle
    {
        /// <summary>
        /// Symbol prefix with @
        /// </summary>
        Default,
        /// <summary>
        /// Symbol prefix with ?
        /// </summary>
        Macro,
        /// <summary>
        /// Anonymous symbol
        /// </summary>
        Anonymous,
        /// <summary>
        /// Symbol prefix with @
        /// </summary>
        SQLServerStyle,
        /// <summary>
        /// Symbol prefix with :
        /// </summary>
        OracleStyle
    }

    /// <summary>
    /// Custom relies on the type defining a method marked [CreateNewId]; the other styles use
    /// increasing numbers, a GUID, or the current UTC time.
    /// </summary>
    public enum ORMIDGenerateStyle
    {
        /// <summary>
        /// 递增的ID
        /// </summary>
        Increase,
        /// <summary>
        /// 使用GUID
        /// </summary>
        GUID,
        /// <summary>
        /// 使用当前UTC时间
        /// </summary>
        CurrentTime,
        /// <summary>
        /// 依赖于类自定的ID生成方法，请定义一个[CreateNewId] 方法
        /// </summary>
        Custom
    }

    /// <summary>
    /// UpdateState treats OneToMany and OneToManyWithKeyList as collection relations; every other
    /// style relates to a single object.
    /// </summary>
    public enum ORMRelationStyle
    {
        None,
        Auto,
        OneToOne,
        OneToMany,
        OneToManyWithKeyList
    }
}
