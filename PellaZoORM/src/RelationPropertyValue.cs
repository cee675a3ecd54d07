namespace PellaZo.ORM
{
    /// <summary>
    /// 关系属性的值
    /// </summary>
    public class RelationPropertyValue
    {
        /// <summary>
        /// 创建关系属性值的实例
        /// </summary>
        /// <param name="inst">属性值所属的对象</param>
        /// <param name="p">属性信息</param>
        /// <param name="v">属性的值</param>
        public RelationPropertyValue( object inst , DOM.ORMPropertyInfo p , object v )
        { Instance = inst ; Property = p ; Value = v ; }

        /// <summary>
        /// 属性值所属的对象
        /// </summary>
        public object Instance = null ;
        /// <summary>
        /// 属性值名称
        /// </summary>
        public string PropertyName = null ;
        /// <summary>
        /// 属性信息
        /// </summary>
        public DOM.ORMPropertyInfo Property = null ;
        /// <summary>
        /// 属性的值
        /// </summary>
        public object Value = null ;
    }
}
