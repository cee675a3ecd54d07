/*
 * Small helpers for joining strings, loading types by name and testing strings for content.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace PellaZo.ORM
{
    /// <summary>
    /// 帮助类
    /// </summary>
    class Util
    {

        /// <summary>
        /// 连接字符串
        /// </summary>
        public static string Contanct(string[] items,string spliter)
        {
            // The separator goes only between items, so an empty array gives an empty string.
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (string s in items)
            {
                if (!first)
                    sb.Append(spliter);
                first = false;
                sb.Append(s);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 读取类型
        /// </summary>
        public static Type GetType(string typeName)
        {
            // Returns null instead of throwing when the type is not found, and matches the name
            // without case.
            return Type.GetType(typeName, false, true);
        }


        /// <summary>
        /// 判断字符串是否存在内容
        /// </summary>
        /// <param name="text">文本内容</param>
        public static bool HasContent(string text)
        {
            // Text made only of whitespace counts as having no content.
            return text != null && text.Trim().Length > 0;
        }
    }
}
