/*
 * Keeps a static list of web checkboxes, each carrying an ItemInfo as Content and identified by
 * its Title, and makes them act as one exclusive group. Checking a box queues its command through
 * EvritraBusiness, records the box's index and unchecks the others. Click handlers pass the state
 * on to a caller-supplied showWebBrowser callback, queued on the calling thread's dispatcher.
 * Bottom buttons reach the same boxes by matching each ItemInfo.Param against a URL. All members
 * share the one list, so every box must be added before it is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using Evritra.BigData;

namespace SpeedBall.SearchView
{
    public class WebButtonManager
    {
        #region Properties

        /// <summary>
        /// Holds at most one box per Title, in the order added; index 0 is the fallback that
        /// RemoveButton checks.
        /// </summary>
        static List<CheckBox> checkBoxList = new List<CheckBox>();
        /// <summary>
        /// Stays -1 until CheckButton first finds a box, then holds that box's list position.
        /// </summary>
        static int lastIndex = -1;
        public static List<CheckBox> CheckBoxList
        {
            get { return WebButtonManager.checkBoxList; }
        }

        public static int LastIndex
        {
            get { return WebButtonManager.lastIndex; }
        }

        #endregion

        #region Functions

        /// <summary>
        /// A box whose Title matches an entry already in the list is ignored, so the first box
        /// added for a title is the one kept.
        /// </summary>
        public static void AddButton(CheckBox item)
        {
            var flag = false;
            for (int i = 0; i < checkBoxList.Count; i++)
            {
                if (ItemInfoEqual(checkBoxList[i], item))
                {
                    flag = true;
                    break;
                }
              
            }

            if (flag == false)
            {
                checkBoxList.Add(item);
            }
            
        }

        /// <summary>
        /// Removes the first entry with the same Title; if any remain and the view is extended, the
        /// first is checked and its command runs, otherwise the browser is hidden.
        /// </summary>
        public static void RemoveButton(CheckBox item, Action<bool> showWebBrowser, bool isExtend)
        {
            if (item == null)
            {
                return;
            }

            var title = (item.Content as ItemInfo).Title;
            for (int i = 0; i < checkBoxList.Count; i++)
            {
                if (ItemInfoEqual(checkBoxList[i], item))
                {
                    checkBoxList.RemoveAt(i);
                    break;
                }
            }

            if (checkBoxList.Count > 0)
            {
                if (isExtend)
                    CheckButton(checkBoxList[0]);
            }
            else
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(showWebBrowser, false);
            }
        }

        public static void ClickButton(CheckBox item, Action<bool> showWebBrowser)
        {
            // IsChecked already holds the state after the click; null counts as unchecked.
            if (item.IsChecked ?? false)
            {
                CheckButton(item);
                Dispatcher.CurrentDispatcher.BeginInvoke(showWebBrowser, true);
            }
            else
            {
                UncheckButton(item);
                Dispatcher.CurrentDispatcher.BeginInvoke(showWebBrowser, false);
            }


        }

        static void CheckButton(CheckBox item)
        {

            var info = item.Content as ItemInfo;

          
            // The command runs later on the dispatcher, after the check states below are updated.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action<string, string>(EvritraBusiness.RunCommand), info.Command, info.Param);

            if (info.Title == "日历")
            {
                Evritra.BigData.BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.点击日历Icon, "status", "open", null, null, null, null);

            }

            var currentIndex = -1;

            for (int i = 0; i < checkBoxList.Count; i++)
            {
                if (ItemInfoEqual(checkBoxList[i], item))
                {
                    currentIndex = i;
                    lastIndex = currentIndex;
                    checkBoxList[i].IsChecked = true;
                }
               
            }

            // Throws when no entry shares the item's Title, so the box must have been added with
            // AddButton.
            if (currentIndex == -1)
            {
                throw new Exception("currentIndex == -1");
            }

            // Every other entry is unchecked, which leaves at most one box checked.
            for (int i = 0; i < checkBoxList.Count; i++)
            {

                if (i != currentIndex)
                    checkBoxList[i].IsChecked = false;
            }

            foreach (var checkbox in checkBoxList)
            {
                Console.WriteLine(String.Format("id{0} state{1}", 0, checkbox.IsChecked));
            }
        }
        /// <summary>
        /// Only records the close event for the one title checked here; no command is run.
        /// </summary>
        static void UncheckButton(CheckBox item)
        {
            var info = item.Content as ItemInfo;
            if (info.Title == "日历")
            {

                Evritra.BigData.BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.点击日历Icon, "status", "close", null, null, null, null);

            }

           
        }
        public static void ClickBottomButton(System.Windows.Controls.CheckBox button, string url)
        {
            if (button.IsChecked ?? false)
            {
                CheckBottomButton(url);
            }
            else
            {
                UncheckBottomButton(url);
            }


        }

        /// <summary>
        /// Every box whose Param occurs in the URL is checked in list order, and each check
        /// unchecks the rest, so the last match stays checked.
        /// </summary>
        static void CheckBottomButton(string url)
        {
            foreach (var checkbox in checkBoxList)
            {

                if (url.Contains((checkbox.Content as ItemInfo).Param))
                {
                    CheckButton(checkbox);
                }

              
            }

        }
        static void UncheckBottomButton(string url)
        {
            foreach (var checkbox in checkBoxList)
            {
                if (url.Contains((checkbox.Content as ItemInfo).Param))
                {
                    checkbox.IsChecked = false;
                    UncheckButton(checkbox);
                }
               
            }

        }

        /// <summary>
        /// Compares Title only; both boxes must hold an ItemInfo as Content.
        /// </summary>
        static bool ItemInfoEqual(CheckBox button1, CheckBox button2)
        {

            return (button1.Content as ItemInfo).Title == (button2.Content as ItemInfo).Title;



        }
        #endregion
    }
}
