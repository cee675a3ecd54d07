using System;
using System.Collections.Generic;

namespace PellaZo.DataSourceDom
{
    /// <summary>
    /// 描述更新值的相关信息
    /// </summary>
    [Serializable]
    public class UpdateValueInfoList : System.Collections.CollectionBase
    {
        /// <summary>
        /// 创建更新值的相关信息
        /// </summary>
        public UpdateValueInfoList()
        {
        }  // ctor

        /// <summary>
        /// 获取信息数组中指定的索引的信息
        /// </summary>
        /// <param name="index">索引位置</param>
        /// <returns>信息数组中指定的索引的信息</returns>
        public UpdateValueInfo this[int index]
        {
            // Read-only indexer. Items enter through Add and leave through Remove, which drops
            // only the first match.
            get { return (UpdateValueInfo)List[index]; }
        } // this

        /// <summary>
        /// 添加一个信息
        /// </summary>
        /// <param name="info">信息</param>
        /// <returns>返回存储在其中的信息的索引</returns>
        public int Add(UpdateValueInfo info)
        {
            // Returns the index at which the item was stored.
            return List.Add(info);
        } // Add

        /// <summary>
        /// 从集合中移除特定对象的第一个匹配项。
        /// </summary>
        /// <param name="info">提取的信息</param>
        public void Remove(UpdateValueInfo info)
        {
            List.Remove(info);
        } // Remove
    }

}
