/*
 * Wraps a list of ItemInfo that starts empty, so Items is non-null until it is replaced.
 */
using System.Collections.Generic;

namespace SpeedBall
{
    internal class MenuViewModel
    {
        public List<ItemInfo> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        private List<ItemInfo> _items = new List<ItemInfo>();
    }
}
