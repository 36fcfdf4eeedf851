using Galtetro.Model;
using System;
using System.Linq;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 设计器第0列集合[由于是对象集合，所以可以像Excel那样随意插入、删除]
    /// </summary>
    public class TicketDesignRowVM
    {
        /// <summary>
        /// 高度
        /// </summary>
        private int _height;

        /// <summary>
        /// 高度
        /// </summary>
        public int Height { get { return _height; } set { _height = Math.Max(1, value); } }
    }
}
