/*
 * Holds a flag that GetWebRightKeyword raises when the input contains certain words. DeleteResult
 * reads and clears that flag, and while it is raised strips results whose titles contain either of
 * two listed words.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpeedBall.SearchEngine
{
    //出于搜索过滤考虑，使用本类实现以下功能
    public class InputFilter
    {
        public bool isEvritraActive = false;


        public string GetWebRightKeyword(string input)
        {
            if (input.Contains("智慧") || input.Contains("联想"))
            {
                isEvritraActive = true;
            }
            // Only these three exact inputs are rewritten with a prefixed word; every other input
            // comes back unchanged.
            if (input == "管家" || input == "电脑管" || input == "电脑管家")
            {
                isEvritraActive = true;
                return "联想" + input;
            }

            return input;
        }

        internal void DeleteResult(List<SearchItem> result)
        {
            if (!isEvritraActive)
            {
                return;
            }
            // Acts once per raised flag: the flag is cleared here, so GetWebRightKeyword must
            // raise it again before the next DeleteResult removes anything.
            result.RemoveAll(x => x.Title.Contains("卸载") || x.Title.Contains("删除"));
            isEvritraActive = false;
        }
    }
}
