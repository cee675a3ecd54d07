/*
 * Holds how an ID is generated, as a style and a format string, in a serializable object that can
 * be copied. The typed Clone goes through the explicit ICloneable.Clone, which copies both fields
 * into a new instance, so the two clone paths give the same result.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PellaZo.ORM.DOM
{
    /// <summary>
    /// 生成的ID的相关信息
    /// </summary>
    [Serializable]
    public class ORMIDGenerateInfo : ICloneable
    {
        /// <summary>
        /// Starts as Increase, and Format as null, the same values the DefaultValue attributes
        /// below name, so tools that honour DefaultValue see a fresh instance as unchanged.
        /// </summary>
        private ORMIDGenerateStyle _Style = ORMIDGenerateStyle.Increase;
        private string _Format = null;

        #region 构造函数

        /// <summary>
        /// 创建实例
        /// </summary>
        public ORMIDGenerateInfo() { }
        #endregion

        #region 公共属性

        /// <summary>
        /// 生成的ID的样式
        /// </summary>
        [DefaultValue(ORMIDGenerateStyle.Increase)]
        public ORMIDGenerateStyle Style
        {
            get { return _Style; }
            set { _Style = value; }
        }

        /// <summary>
        /// 生成的ID的格式
        /// </summary>
        [ DefaultValue( (string)null ) ]
        public string Format
        {
            get { return _Format; }
            set { _Format = value; }
        }

        #endregion
        

        #region ICloneable 成员

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns>克隆的对象</returns>
        public ORMIDGenerateInfo Clone( )
        { return ( (ICloneable)this ).Clone( ) as ORMIDGenerateInfo ; }

        object ICloneable.Clone()
        {
 	        ORMIDGenerateInfo info = new ORMIDGenerateInfo();
            info._Format = this._Format;
            info._Style = this._Style;
            return info;
        }

        #endregion
    }
}
