/*
 * Holds a list of KilledProcessModel entries that starts empty rather than null, though the setter
 * can replace it with any list.
 */
using System.Collections.Generic;

namespace SpeedBall
{
    internal class KilledProcessListModel
    {
        private List<KilledProcessModel> killedProcesses;

        public KilledProcessListModel()
        {
            killedProcesses = new List<KilledProcessModel>();
        }

        public List<KilledProcessModel> KilledProcesses
        {
            get { return killedProcesses; }
            set { killedProcesses = value; }
        }
    }
}
