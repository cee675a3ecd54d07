using System;

namespace PellaZo.ORM
{
    /// <summary>
    /// 用于标注属性值为只读的属性，ORM引擎只读取数据库对象中相应的值，但不尝试修改此属性的值。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ORMReadonlyAttribute : Attribute
    {
    } // class

}
