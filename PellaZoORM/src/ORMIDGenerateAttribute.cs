/*
 * Marks a property with an ID generation style and an optional format, the same two settings as
 * ORMIDGenerateInfo, with the same defaults. Both constructors set the style; the format stays
 * null unless the two-argument constructor or the Format setter supplies it.
 */
using System;

namespace PellaZo.ORM
{
    /// <summary>
    /// 指示生成的ID的样式
    /// </summary>
    [AttributeUsage( AttributeTargets.Property)]
    public class ORMIDGenerateAttribute : Attribute
    {
        private ORMIDGenerateStyle _Style = ORMIDGenerateStyle.Increase;
        private string _Format = null;

        /// <summary>
        /// 创建ORMIDGenerateAttribute实例
        /// </summary>
        /// <param name="style">生成的ID的样式</param>
        public ORMIDGenerateAttribute( ORMIDGenerateStyle style )
        { _Style = style; }

        /// <summary>
        /// 创建ORMIDGenerateAttribute实例
        /// </summary>
        /// <param name="style">生成的ID的样式</param>
        /// <param name="format">生成的ID的格式</param>
        public ORMIDGenerateAttribute( ORMIDGenerateStyle style , string format )
        { _Style = style; _Format = format; }

        /// <summary>
        /// 生成的ID的样式
        /// </summary>
        public ORMIDGenerateStyle Style
        {
            get { return _Style; }
            set { _Style = value; }
        }
        
        /// <summary>
        /// 生成的ID的格式
        /// </summary>
        public string Format
        {
            get { return _Format; }
            set { _Format = value; }
        }

    }
}
