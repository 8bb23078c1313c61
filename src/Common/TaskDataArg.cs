using System;

namespace SpeedBall.Common
{
    /// <summary>The argument of a TaskWork run and, once DoWork has set it, its result.</summary>
    public class TaskDataArg : EventArgs
    {
        public TaskDataArg(object param)
        {
            this.Param = param;
        }

        public object Param { get; private set; }

        public object Result { get; set; }
    }
}
