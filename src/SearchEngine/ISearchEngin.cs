using System.Collections.Generic;

namespace SpeedBall.SearchEngine
{
    /// <summary>
    /// A search source. SearchText appends its rows for the text to result and never clears it.
    /// </summary>
    public interface ISearchEngin
    {
        bool IsDBInited { get; }

        void Initialize();

        void SearchText(string text, ref List<SearchItem> result);
    }
}
