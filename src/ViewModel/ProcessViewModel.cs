/*
 * Holds the observable list of processes offered for cleanup and sums the memory they would free,
 * in MB as each ProcessModel reports it.
 */
using System.Collections.ObjectModel;

namespace SpeedBall.ViewModel
{
    /// <summary>
    /// 贯通Memory的进程信息视图。
    /// </summary>
    public class ProcessViewModel
    {
        /// <summary>
        /// 清理进程名单集合构造
        /// </summary>
        public ProcessViewModel()
        {
            _ProcessList = new ObservableCollection<ProcessModel>();
        }

        private ObservableCollection<ProcessModel> _ProcessList;

        //清理进程名单集合列表
        public ObservableCollection<ProcessModel> ProcessList
        {
            get { return _ProcessList; }
            set { _ProcessList = value; }
        }

        //获取可释放内存总和
        public double GetMemorySummary()
        {
            // An empty list gives 0; setting ProcessList to null would make the loop throw.
            double total = 0;
            foreach (ProcessModel item in _ProcessList)
            {
                total += item.SizeInMB();
            }
            return total;
        }
    }
}
