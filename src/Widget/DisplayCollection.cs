/*
 * Holds two lists of display items, function icons and software entries, and derives a display
 * state for each list from how many of its items are visible. Assigning SoftList or FuncList
 * stores the list, counts its Visible items, and sets the matching state to Normal or More only
 * for specific counts. Any other count leaves the earlier state in place. The lists are public
 * fields, so assigning softList or funcList directly skips the state update.
 */
using System.Collections.Generic;

namespace SpeedBall.Widget
{
    internal class DisplayCollection
    {
        public List<DisplayItemModel> funcList;
        public List<DisplayItemModel> softList;
        public DataState state;
        public FuncDisPlayState funcState;
        public SoftwareDisPlayState softState;

        public List<DisplayItemModel> SoftList
        {
            get
            {
                return softList;
            }
            set
            {
                softList = value;
                var policy = this.GetSoftwarePolicy();
                // Two visible software items select Normal and four select More; a count of three,
                // or zero for a null list, keeps the previous softState.
                if (policy == 2)
                {
                    this.softState = SoftwareDisPlayState.Normal;
                }
                else if (policy == 4)
                {
                    this.softState = SoftwareDisPlayState.More;
                }
            }
        }
        public List<DisplayItemModel> FuncList
        {
            get
            {
                return funcList;
            }
            set
            {
                funcList = value;
                var policy = this.GetFuncIconPolicy();
                // Four visible function items select Normal and six select More; five visible
                // items, for example, keep the previous funcState.
                if (policy == 4)
                {
                    this.funcState = FuncDisPlayState.Normal;
                }
                else if (policy == 6)
                {
                    this.funcState = FuncDisPlayState.More;
                }
            }
        }

        /// <summary>
        /// Counts only items whose visiblity is exactly Visible, so Hidden and Collapsed items are
        /// skipped; a null list gives 0.
        /// </summary>
        private int GetFuncIconPolicy()
        {
            int policy = 0;
            if (funcList == null)
            {
                return policy;
            }

            foreach (var item in funcList)
            {
                if (item.visiblity == System.Windows.Visibility.Visible)
                {
                    policy++;
                }
            }
            return policy;
        }
        /// <summary>
        /// Counts the software list the same way as GetFuncIconPolicy, returning 0 when softList is
        /// null.
        /// </summary>
        private int GetSoftwarePolicy()
        {
            int policy = 0;
            if (softList == null)
            {
                return policy;
            }

            foreach (var item in softList)
            {
                if (item.visiblity == System.Windows.Visibility.Visible)
                {
                    policy++;
                }
            }
            return policy;
        }
    }
}
