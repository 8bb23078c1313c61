/*
 * Holds one entry's display data. Only Visible and Color raise PropertyChanged, so changes to
 * IsChecked, Name or Size do not refresh bindings on their own.
 */
using System.ComponentModel;

namespace SpeedBall
{
    public class ProcessModel : INotifyPropertyChanged
    {
        private string color;

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool IsChecked { get; set; }

        /// <summary>
        /// New instances start visible.
        /// </summary>
        private bool visible = true;
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Size { get; set; }
        public string SizeUnit { get; set; }
        public string GId { get; set; }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                OnPropertyChanged("Visible");
            }
        }

        public string Color
        {
            get { return color; }
            set
            {
                color = value;
                OnPropertyChanged("Color");
            }
        }

        /// <summary>
        /// The size in MB: Size is shown in MB or, below 0.01 MB, in KB.
        /// </summary>
        public double SizeInMB()
        {
            // Divides by 1024 only when SizeUnit is exactly "KB", and any other unit is taken as
            // MB. For example, Size "512" with SizeUnit "KB" gives 0.5. A non-numeric Size throws
            // FormatException.
            return System.Convert.ToDouble(Size) / (SizeUnit == "KB" ? 1024 : 1);
        }

        public string ToStringForDebug()
        {
            // Joins four fields with "::", for example "g1::name::True::False".
            return GId + "::" + Name + "::" + IsChecked.ToString() + "::" + Visible.ToString();
        }
    }
}
