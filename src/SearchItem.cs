/*
 * Holds one search result for data binding. Only Title and HasMore raise PropertyChanged; the
 * other properties change silently, so a bound view won't refresh if they are set after binding.
 */
using System.ComponentModel;

namespace SpeedBall
{
    public class SearchItem : INotifyPropertyChanged
    {
        private string title = string.Empty;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                // Assigning an equal string returns early, so a repeated value raises no event.
                if (title == value) { return; }
                title = value;
                OnPropertyChg("Title");
            }
        }
        public string ICO { get; set; }
        public string FilePath { get; set; }
        public string UrlPath { get; set; }

        public int tag { get; set; }
        public string Category { get; set; } = string.Empty;
        private bool hasMore = false;
        public bool HasMore
        {
            get
            {
                return hasMore;
            }
            set
            {
                if (hasMore == value) { return; }
                hasMore = value;
                OnPropertyChg("HasMore");
            }
        }
        /// <summary>
        /// Raises nothing when no handler is attached. Callers pass the property name as a literal,
        /// so renaming a property means updating that string too.
        /// </summary>
        private void OnPropertyChg(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
