/*
 * Holds application-wide state and settings in one lazily created instance that GetInstance
 * returns and other code reads and writes directly. Only the CurrentSkin and WidgetTitle setters,
 * and the BollMode setter on behalf of IsWaving, raise PropertyChanged, and only when the value
 * actually changes. The other properties are plain storage with no notification, so bound views
 * will not see their changes. CallPCM starts an external executable from the install path and
 * passes it a command string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace SpeedBall
{
    public class AppContext : System.ComponentModel.INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Backs GetInstance and is created on its first call. The constructor is public, so `new
        /// AppContext()` builds a separate object that is not the shared one.
        /// </summary>
        private static AppContext context;
        /// <summary>
        /// Filled with an empty list by the constructor, so callers can add items without a null
        /// check.
        /// </summary>
        public List<ItemInfo> PopButtons;

        public static AppContext GetInstance()
        {
            if (context == null)
            {
                context = new AppContext();
            }
            return context;
        }

        public bool IsShowXiangxiuPlanA
        {
            get;
            set;
        } = true;
        public bool IsShowWebView
        {
            get;
            set;
        } = true;
        public int IsUsingXiangxiu
        {
            get;
            set;
        } = -1;


        public AppContext()
        {
            PopButtons = new List<ItemInfo>();
        }

        private EmUIPattern uiPattern;
        private EmBallMode bollMode;
        private EmSkin currentSkin;
        private bool isUsingSearch = true;
        private string widgetTitle = "联想智能助手";
        private bool useIndependSearch;
        private EmEntrance entrancePoint;
        private int launchCount = 1;

        public EmSkin CurrentSkin
        {
            get { return currentSkin; }
            set
            {
                // The early return keeps bindings from being notified when a setter is given the
                // value the property already holds.
                if (currentSkin == value)
                {
                    return;
                }
                currentSkin = value;
                OnPropertyChg("CurrentSkin");
            }
        }
        public EmLightStyle CurLightStyle { get; set; }

        /// <summary>
        /// Does nothing when there are no subscribers. The name passed must match the property name
        /// exactly, or bindings will ignore the notification.
        /// </summary>
        private void OnPropertyChg(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public EmBallMode BollMode
        {
            get { return bollMode; }
            // Keeps IsWaving in step with the mode: entering LVA_Listen sets it to true, and any
            // other mode sets it to false. "IsWaving" is raised only when the flag flips, and no
            // notification is raised for "BollMode" itself. For example, going from LVA_Listen to
            // another mode clears IsWaving and raises "IsWaving", while assigning LVA_Listen twice
            // returns early the second time.
            set
            {
                if (bollMode == value)
                {
                    return;
                }
                bollMode = value;

                if (bollMode == EmBallMode.LVA_Listen)
                {
                    LogHelper.Info(string.Format("dev IsWaving  = {0}", IsWaving));
                    if (!IsWaving)
                    {
                        IsWaving = true;
                        OnPropertyChg("IsWaving");
                    }
                }
                else
                {
                    if (IsWaving)
                    {
                        IsWaving = false;
                        OnPropertyChg("IsWaving");
                    }
                }
            }
        }

        public EmUIPattern UIPattern
        {
            get { return uiPattern; }
            set { uiPattern = value; }
        }
        public string WidgetTitle
        {
            get { return widgetTitle; }
            set
            {
                if (widgetTitle == value)
                {
                    return;
                }
                widgetTitle = value;
                OnPropertyChg("WidgetTitle");
            }
        }
        public EmInnerState InnerState { get; set; }

        public EmMsgInfo MsgInfoState { get; set; }
        
        public bool IsDrariBex { get; set; }

        public bool IsRescuer { get; set; }

        public bool IsSupportLVA { get; set; }
        public bool IsSupportGameSetting { get; set; }

        /// <summary>
        /// A direct assignment here raises no event. Only the BollMode setter announces changes to
        /// this flag.
        /// </summary>
        public bool IsWaving { get; set; }

        public bool StartupByParamSearch { get; set; }

        public bool IsBallTieMode { get; set; }

        public bool IsBallTopMost { get; set; }

        /// <summary>
        /// Computed from InnerState on each read and never announced through PropertyChanged.
        /// </summary>
        public bool IsSpeedMode
        {
            get { return InnerState == EmInnerState.TopSpeed; }
        }

        /// <summary>
        /// Starts as true. The setter only stores the value and raises no notification.
        /// </summary>
        public bool IsBallShowSearch
        {
            get
            {
                return isUsingSearch;
            }
            set
            {
                if (value != isUsingSearch)
                {
                    isUsingSearch = value;
                }
            }
        }

        public int LaunchCount
        {
            get
            {
                return launchCount;
            }
            set
            {
                launchCount = value;
            }
        }

        /// <summary>
        /// Returns true for any count of 1 or less, including 0 and negative values. Because
        /// launchCount starts at 1, this reads true until LaunchCount is set to 2 or more; for
        /// example, 1 gives true and 2 gives false.
        /// </summary>
        public bool IsFirstLaunch
        {
            get
            {
                if (launchCount <= 1)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The executable name is appended to the install path with no separator, so GetInstallPath
        /// must return a path ending in a backslash. When the file is missing, the call only writes
        /// a log line and starts nothing.
        /// </summary>
        public void CallPCM(string cmd)
        {
            string filePath = EvritraBusiness.GetInstallPath();
            filePath += "EvritraPcManager.exe";
            if (File.Exists(filePath))
            {
                Process.Start(filePath, cmd);
                LogHelper.WriteLog(filePath + cmd);
            }
            else
            {
                LogHelper.WriteLog("cmd_deep:no file.EvritraPcManager.exe Not Exist.");
            }
        }

        /// <summary>
        /// Only code inside the same assembly can assign this value.
        /// </summary>
        public string MachineType { get; internal set; }

        /// <summary>
        /// X, Y, WidgetX and WidgetY are plain stored integers that start at 0 and raise no change
        /// notification.
        /// </summary>
        public int X
        {
            get;
            set;
        }

        public int Y
        {
            get;
            set;
        }

        public int WidgetX
        {
            get;
            set;
        }

        public int WidgetY
        {
            get;
            set;
        }

        public bool UseIndependSearch
        {
            get { return useIndependSearch; }
            set { useIndependSearch = value; }
        }

        public EmEntrance EntrancePoint
        {
            get
            {
                return entrancePoint;
            }
            set
            {
                entrancePoint = value;
            }
        }

        public bool ShowOfficeReminder { get; set; }

        public bool UseOfficeReminder { get; set; }

        public bool UseLongtimeReminder { get; set; }

        public bool IsWidgetDefaultMode { get;  set; }

        public bool InsertIcon { get; set; }

        public bool UseHotWord { get; set; }
    }

}
