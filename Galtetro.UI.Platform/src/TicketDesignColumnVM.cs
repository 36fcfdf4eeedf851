using System;
using System.Linq;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 设计器第0行集合[由于是对象集合，所以可以像Excel那样随意插入、删除]
    /// </summary>
    public class TicketDesignColumnVM
    {
        /// <summary>
        /// 宽度
        /// </summary>
        private int _width;

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width { get { return _width; } set { _width = Math.Max(1, value); } }

        /// <summary>
        /// 是否隐藏列
        /// </summary>
        public bool IsHiddenColumn;
    }
}
