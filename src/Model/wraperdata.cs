/*
 * A view model shared through GetInstance that exposes memory ratio, CPU usage, network speeds and
 * user name as change-notifying properties. Each numeric property has a display string that its
 * setter updates, so bindings to either form get notified. TimerStart lazily builds a one-second
 * DispatcherTimer whose ticks call updateData while AutoUpdate is true. updateData refreshes the
 * memory ratio each call and, in Normal ball mode, reads speeds through the old interface or
 * checks whether upspeed has stopped changing. Every 1801st call sends reporting events instead of
 * refreshing.
 */
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows;
using System.Management;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System;

namespace SpeedBall.Model
{
   public class WraperData:INotifyPropertyChanged
    {
       /// <summary>
       /// Created on the first TimerStart and reused afterwards. TimerStop only stops it, so a
       /// later TimerStart restarts the same timer.
       /// </summary>
       private System.Windows.Threading.DispatcherTimer DT;
       public event PropertyChangedEventHandler PropertyChanged;
       /// <summary>
       /// When false, ticks still fire but return before updateData, so displayed values stay as
       /// they were until it is set back.
       /// </summary>
       public bool AutoUpdate=true;//只有在主界面可见时才会自动更新
       public void TimerStart()
       {
           if (DT == null)
           {
               LogHelper.WriteLog("new DispatcherTimer");
               DT = new System.Windows.Threading.DispatcherTimer();

               // When updateData runs only from this timer, 1800 ticks is about thirty minutes and
               // 300 ticks about five.
               DT.Interval = new TimeSpan(0, 0, 1);
               DT.Tick += new EventHandler(DT_Tick);
               // Seeds a real reading right away so the constructor's 0, shown as "--", is not
               // displayed until the first tick.
               MemoryRatio = APIWraper.GetMemoryRatio(); 
           }
           if (!DT.IsEnabled)
           {
               LogHelper.WriteLog("DispatcherTimer start");
               DT.Start();
           }
       }

       public void TimerStop()
       {
           if (DT != null)
           {
               DT.Stop();
           }
       }
       //设定timer时刻取数据
       void DT_Tick(object sender, EventArgs e)
       {
           if (!AutoUpdate)
           {
               LogHelper.WriteLog("AutoUpdate false");
               return;
           }
           updateData();
       }

       private static WraperData _instance;
       /// <summary>
       /// Counts updateData calls. On the 1801st call it goes from 1800 to 1801, exceeds the limit,
       /// is reset to 0, and that call reports instead of refreshing.
       /// </summary>
       int updateCount = 0;
       public bool updateData()
       {
           updateCount++;
           if (updateCount > 1800)
           {
               updateCount = 0;
               try
               {
                   // The timer is stopped around the reporting calls and restarted afterwards. If
                   // a call throws, the catch restarts it and the method returns false. If DT is
                   // null, this dereference throws into the catch, which then skips the restart.
                   DT.Stop();
                   Evritra.BigData.BigDataMethod.SetSoftwareEvent_SkinShow();
                   Evritra.BigData.BigDataMethod.Report_MemoryRate(MemoryRatio);
                   //业务埋点
                   if (AppContext.GetInstance().IsSupportGameSetting)
                   {
                       Evritra.BigData.BigDataMethod.businessEvent(Evritra.BigData.BigDataEvritraWelcomePageEvent.机型支持游戏设置, null, null, null, null, null, null);
                   } 
                   DT.Start(); 
               }
               catch (Exception ex)
               {
                   if (DT != null)DT.Start();
                   System.Console.WriteLine(ex.Message);
                   return false;
               }
               return true;
           }
           try
           {
               // The inequality check avoids raising MemoryRatio and MemoryRatioString
               // notifications when the reading has not changed.
               int tempmemoryRatio = APIWraper.GetMemoryRatio();
               if (MemoryRatio != tempmemoryRatio)
               {
                   MemoryRatio = tempmemoryRatio;
               }

               //计算速度
               if (AppContext.GetInstance().BollMode == EmBallMode.Normal)
               {
                  //if can use pdh interface ,not use this logic 
                   if (AppManager.GetInstance().UseOldNetSpeedInterface)
                   {
                       long uplink;
                       long downslink;
                       APIWraper.GetNetworkSpeed(out uplink, out downslink);
                       // The (int) casts keep only the low 32 bits of the long values. Assigning
                       // only on change avoids repeated notifications for the speed and its
                       // string.
                       if (upspeed != (int)uplink)
                       {
                           upspeed = (int)uplink;
                       }

                       if (downspeed != (int)downslink)
                       {
                           downspeed = (int)downslink;
                       }
                       // Because updateCount resets after 1800, this logs on calls 300, 600, 900,
                       // 1200, 1500 and 1800 of each cycle.
                       if (updateCount % 300 == 0)
                       {
                           string logText = string.Format("UseOldNetSpeedInterface check netspeed,up:{0},down:{1}",uplink,downslink);
                           LogHelper.WriteLog(logText);
                       }
                   }
                   else
                   {
                       LogHelper.WriteLog("repair exception ");
                       //avoid net interface have exception
                       speedCount++;
                       // Samples upspeed on the first call of each six-call window and again on
                       // the sixth, when speedCount exceeds 5 and resets. Equal samples switch
                       // UseOldNetSpeedInterface on, so later calls read speeds through
                       // GetNetworkSpeed. For example, upspeed 120 at both samples triggers the
                       // switch.
                       if (speedCount == 1)
                       {
                           firstUPSpeed = upspeed;
                       }
                       if (speedCount > 5)
                       {
                           speedCount = 0;
                           secondUPSpeed = upspeed;
                           if (firstUPSpeed == secondUPSpeed)
                           {
                               LogHelper.WriteLog("netspeed have exception ,reset to normal");
                               AppManager.GetInstance().UseOldNetSpeedInterface = true;
                           }
                       }
                   }
               }
               return true;
           }
           catch (Exception ex)
           {
               // Unlike the reporting branch, a failure here leaves the timer stopped. Only a
               // later TimerStart resumes updates.
               if (DT != null) DT.Stop();
               System.Console.WriteLine(ex.Message);
               return false;
           }
       }

       /// <summary>
       /// State for the six-call upspeed check in updateData. speedCount runs from 1 to 6 and then
       /// returns to 0.
       /// </summary>
       int speedCount=0;
       int firstUPSpeed=0;
       int secondUPSpeed=0;

        #region 属性复写

       /// <summary>
       /// Creates the shared instance on first use. The public constructor still allows separate
       /// instances, each with its own timer and values.
       /// </summary>
       public static WraperData GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WraperData();
            }

            return _instance;
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        
        //---------设置类实现

        private string _upspeedString ="0   K/s";
        private string _downspeedString="0   K/s";
        private bool _IsCPU =true;
        private double _HzPercent=81.0;
        private string _UserName="";
        /// <summary>
        /// These initial values are overwritten at construction, because the constructor sets
        /// MemoryRatio to 0, which turns the 33/"33" pair into 0/"--".
        /// </summary>
        private int _MemoryRatio = 33;
        private string _MemoryRatioString = "33";
        private int _CPUUsage = 26;
        private string _CPUUsageString = "26%";

        public WraperData()
        {
            MemoryRatio = 0;
        }

         /// <summary>
         /// IsCPU raises no PropertyChanged, so bound views do not see changes to it.
         /// </summary>
         public bool IsCPU
        {
            get
            {
                return _IsCPU;
            }
            set
            {
                _IsCPU = value;  
            }
        }

         public double HzPercent
         {
             get
             {
                 return _HzPercent;
             }
             set
             {

                 _HzPercent = value;
                 OnPropertyChanged("HzPercent");
             }
         }
         public string UserName
         {
             get
             {
                 return _UserName;
             }
             set
             {
                 _UserName = value;

                 // Keeps only the text before the first '@', so "name@host" becomes "name". A null
                 // value throws at Contains.
                 if (_UserName.Contains("@"))
                 {
                     int index = (_UserName.IndexOf("@"));
                     _UserName = _UserName.Substring(0, index);
                 }
                 OnPropertyChanged("UserName");
             }
         }

         public int MemoryRatio
         {
             get
             {
                 return _MemoryRatio;
             }
             set
             {
                 // Zero is treated as "no reading" and displayed as "--". Any other value,
                 // including a negative one, is shown as its decimal text.
                 if (value == 0)
                 {
                     _MemoryRatio = value;
                     MemoryRatioString = "--";
                     OnPropertyChanged("MemoryRatio");
                 }
                 else
                 {
                     _MemoryRatio = value;
                     MemoryRatioString = _MemoryRatio.ToString(); 
                     OnPropertyChanged("MemoryRatio");
                 }
             }
         }

         public string MemoryRatioString
         {
             get
             {
                 return _MemoryRatioString;
             }
             set
             {
                 _MemoryRatioString = value;
                 OnPropertyChanged("MemoryRatioString");
             }
         } 
         public int CPUUsage
         {
             get
             {
                 return _CPUUsage;
             }
             set
             {
                 _CPUUsage = value;
                 // For example, 26 yields "26%".
                 CPUUsageString = _CPUUsage.ToString() + "%";
                 OnPropertyChanged("CPUUsage");
             }
         }
         public string CPUUsageString
         {
             get
             {
                 return _CPUUsageString;
             }
             set
             {
                 _CPUUsageString = value;
                 OnPropertyChanged("CPUUsageString");
             }
         }

        public int upspeed
         {
             get
             {
                 return _upspeed;
             }
             set
             {
                 _upspeed = value;
                 // FormatSpeed reads UseOldNetSpeedInterface when the setter runs, so the unit
                 // shown depends on the interface flag at that moment.
                 upspeedString = FormatSpeed(_upspeed);
                 OnPropertyChanged("upspeed");
             }
         }

        private string FormatSpeed(int nspeed)
        {
            if (AppManager.GetInstance().UseOldNetSpeedInterface)
            {
                // With the old interface the value is treated as K/s. Below 1024 it is shown
                // left-aligned in four characters, so 512 gives "512 K/s". Otherwise it is divided
                // by 1024 with one decimal, so 1536 gives "1.5  M/s".
                if (nspeed < 1024)
                {
                    return string.Format("{0,-4}K/s", nspeed);
                }
                else
                {
                  return string.Format("{0,-4:F1} M/s", nspeed/1024.0);
                }
            }
            //新修改网速监控
            if (nspeed < 1024)
            {
                // Otherwise the value is treated as bytes per second. Below 1024 it is shown as
                // B/s, below 1048576 as K/s (2048 gives "2.0 K/s"), and above that as M/s.
                return string.Format("{0,-4}B/s", nspeed);
            }
            else if (nspeed >= 1024 && nspeed < 1048576)
            {
                return string.Format("{0,-4:F1}K/s", nspeed / 1024.0);
            }
            else
            {
                return string.Format("{0,-4:F1} M/s", nspeed / 1024.0 / 1024.0);
            }
        }

        public int downspeed
        {
            get
            {
                return _downspeed;
            }
            set
            {
                _downspeed = value;
                downspeedString = FormatSpeed(_downspeed);
                OnPropertyChanged("downspeed");
            }
        }

        public string upspeedString
        {
            get
            {
                return _upspeedString;
            }
            set
            {
                _upspeedString = value;
                OnPropertyChanged("upspeedString");
            }
        }

        public string downspeedString
        {
            get
            {
                return _downspeedString;
            }
            set
            {
                _downspeedString = value;
                OnPropertyChanged("downspeedString");
            }
        }

         /// <summary>
         /// Backing fields for upspeed and downspeed. They start at 0, while their strings start at
         /// "0   K/s".
         /// </summary>
         int _upspeed = 0;
         int _downspeed = 0;
         #endregion
    }
}
