/*
 * Holds one item's data as plain settable properties such as text, command, icon paths and order.
 * Only IsChecked raises PropertyChanged, so bindings refresh when the check state changes but not
 * when the other properties are edited.
 */
using System.ComponentModel;

namespace SpeedBall
{
    public class ItemInfo : INotifyPropertyChanged
    {
        private bool isChecked;
        public int Id { get; set; }
        public string Title { get; set; }
        public string Category { get; set; }
        public string Command { get; set; }
        public string Param { get; set; }
        public string Ico { get; set; }
        public string IcoHover { get; set; }
        public string IcoDeep { get; set; }
        public string IcoHorDeep { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string IcoChk { get; set; }
        public string IcoChkDeep { get; set; }

        /// <summary>
        /// Every set raises PropertyChanged, even when the new value equals the old one.
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with this item as sender, and does nothing while no handler is
        /// attached.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
