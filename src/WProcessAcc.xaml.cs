/*
 * Lists processes reported by a native wrapper, lets the user check rows, and kills the checked
 * ones to free memory, then shows how much was freed. On load, a background STA thread calls
 * APIWraper.GetAcceProcess and stores its return code and JSON text in result_int and
 * result_string. It then queues GetProcessInfo on the dispatcher, which parses the JSON's
 * "groupInfos" array into processViewData.ProcessList. Clicking accelerate fills killed and
 * killProcessMap from the checked rows and starts a second thread; KillProcess writes killedMemory
 * and killedRatio, and GoBackToMainThread removes the killed rows and picks the result text. The
 * map holds row positions taken at click time, so those positions are only meaningful until
 * GoBackToMainThread removes rows; skin or MemoryRatio changes restyle the rows and the memory
 * text at any time.
 */
using SpeedBall.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Evritra.BigData;
using SpeedBall.Model;
using System.Windows.Documents;


namespace SpeedBall
{
    /// <summary>
    /// WProcessAcc.xaml 的交互逻辑
    /// </summary>
    public partial class WProcessAcc : Window
    {
        /// <summary>
        /// Decide whether you have done the acceleration operation.
        /// </summary>
        private Status accelecrateStatus;

        /// <summary>
        /// BindingData
        /// </summary>
        private ProcessViewModel processViewData;
        /// <summary>
        /// killed process list
        /// </summary>
        private List<KilledProcessModel> killed ;
        /// <summary>
        /// killed memory size(size unit:MB)
        /// </summary>
        private double killedMemory;
        /// <summary>
        /// Freed memory as a percentage of physical memory in use, written by KillProcess through a
        /// ref argument and compared with MEMORY_CLEAR_RATIO_THRESHOLD in GoBackToMainThread to
        /// choose the result message.
        /// </summary>
        private double killedRatio;

        /// <summary>
        /// Maps each process to kill to its index in the process list.
        /// </summary>
        private Dictionary<KilledProcessModel, int> killProcessMap;

        /// <summary>
        /// Return code of the load-time GetAcceProcess call (0 success, -1 buffer too short, -2
        /// nothing read, as the logs describe), written on the worker thread before GetProcessInfo
        /// is queued.
        /// </summary>
        private int result_int=-1;
        /// <summary>
        /// JSON text from GetAcceProcess, filled only on a 0 result (or by the larger-buffer retry)
        /// and parsed by GetProcessInfo.
        /// </summary>
        private string result_string;
        /// <summary>
        /// 进程加速状态
        /// </summary>
        private enum Status
        {
            /// <summary>
            /// 可以加速
            /// </summary>
            CanAccelecrate,
            /// <summary>
            /// 正在加速进行中
            /// </summary>
            Accelecrating,
            /// <summary>
            /// 加速结束
            /// </summary>
            Accelecrated,
            /// <summary>
            /// 无进程可加速
            /// </summary>
            CanNotAccelecrate
        }
        /// <summary>
        /// 加速效果 
        /// Low 低档 清理内存占用小于15%
        /// Middle 中等 清理内存占用大于15% 由于没有任何应用可加速
        /// 不会显示此档加速效果
        /// Total 全面加速 全部加速完成后显示
        /// </summary>
        private enum AccelerateEffect
        {
            Low,
            Middle,
            Total
        }
        /// <summary>
        /// 内存阈值点
        /// 如果大于该阈值 显示卡慢进程信息
        /// 否则显示健康提示
        /// </summary>
        private const int MEMORY_THRESHOLD = 65;
        /// <summary>
        /// 内存清理率阈值点
        /// 根据内存清理率决定显示的内容
        /// </summary>
        private const int MEMORY_CLEAR_RATIO_THRESHOLD = 15;
        /// <summary>
        /// Outcome of comparing the integer in memorySize.Text with MEMORY_THRESHOLD in
        /// GetMemoryInfo; values above 65 are High, 65 and below are Normal.
        /// </summary>
        private enum MemoryState
        {
            Normal,
            High
        }
        private const int Total_Clear = 0;
        /// <summary>
        /// Character capacity of the first GetAcceProcess buffer; when that call returns -1, the
        /// retry in GetProcessInfo uses twice this, 200000.
        /// </summary>
        const int BUFFER_LEN = 100000;
        public WProcessAcc()
        {
            InitializeComponent();
            // The main window instance becomes the owner, and Window_Loaded later ties this
            // window's position to it.
            Owner = MainWindow.GetInstance();
            processViewData = new ProcessViewModel();
            killed = new List<KilledProcessModel>();
            killProcessMap = new Dictionary<KilledProcessModel, int>();
            // CheckBox derives from ButtonBase, so its clicks bubble up as Button.ClickEvent;
            // checking or unchecking any row therefore runs RefreshAccButton and re-evaluates
            // whether accelerate is enabled.
            processListView.AddHandler(Button.ClickEvent, new RoutedEventHandler(RefreshAccButton));
            // Binding the observable collection directly means the Clear, Add and RemoveAt calls
            // later in this class update the list view with no rebinding.
            processListView.ItemsSource = processViewData.ProcessList; 
            // Every AppContext property change restyles the rows and text, whatever the property
            // name is.
            AppContext.GetInstance().PropertyChanged += WProcessAcc_PropertyChanged;
            //格局ball model 数据更新.
            WraperData.GetInstance().PropertyChanged += MemoryRetio_PropertyChanged;
        }

        /// <summary>
        /// Only a MemoryRatio change reaches GetMemoryInfo; note that GetMemoryInfo reads the
        /// percentage from memorySize.Text, not from WraperData itself.
        /// </summary>
        private void MemoryRetio_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ("MemoryRatio".Equals(e.PropertyName))
            {
                GetMemoryInfo();
            }
        }

        #region WProcessAcc_WindowEvent
        /// <summary>
        /// Sets the window style and layout first, then fills the memory text and colours, and only
        /// then starts the process query so the loading animation shows while the native call runs.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WndHelper.SetExStyle(this);//不获取焦点的方式显示窗口
            WndHelper.TryRelayout(this);
            GetMemoryInfo();
            var ball = MainWindow.GetInstance();
            WndHelper.TieWnd(this, ball);
            //初始化的字体颜色.
            SetBall_Word_Color();
            // The query runs off the UI thread; IsBackground lets the application exit without
            // waiting for it.
            Thread thread = new Thread(ThreadStartingPoint);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            LogHelper.WriteLog("process win load");
        }
        /// <summary>
        /// Reads the process info on a worker thread, then shows it on the UI thread.
        /// </summary>
        private void ThreadStartingPoint()
        {
            StringBuilder buf = new StringBuilder("", BUFFER_LEN);
            // Starts at -2 so that an exception thrown by the native call is later reported as "no
            // value read".
            int result = -2;
            try
            {
                LogHelper.WriteLog("process win GetAcceProcess");
                result = APIWraper.GetAcceProcess(buf, BUFFER_LEN);//展示进程信息
                LogHelper.WriteLog(string.Format("process win GetAcceProcess {0} {1}", result, buf.ToString()));

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("调用WrapPlugin.dll 异常[{0}]", ex.Message));
            }
            // Stored before BeginInvoke so that GetProcessInfo, which reads these fields on the UI
            // thread, sees this call's outcome.
            this.result_int = result;
            if (result == 0)
            {
                // On -1 the buffer is not kept, because GetProcessInfo repeats the call with a
                // larger buffer and replaces result_string.
                result_string = buf.ToString();
            }
            else if (result == -1)
            {
                Console.WriteLine("获取进程信息 长度不够");
            }
            else if (result == -2)
            {
                Console.WriteLine("获取进程信息 没有取到值");
            }
            // Everything that touches UI elements is queued to the dispatcher; BeginInvoke returns
            // at once and the thread ends.
            this.Dispatcher.BeginInvoke(new Action(GetProcessInfo));
        }
        /// <summary>
        /// 注册属性改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WProcessAcc_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Row stripes and memory colours both depend on the current skin, so both are
            // recomputed on any change.
            SetZeBarEffect();
            SetBall_Word_Color();

        }
        /// <summary>
        /// Set barX Effect
        /// </summary>
        private void SetZeBarEffect()
        {
            // Cloud and Normal map to palette 0, Rescuer and DrariBex to palette 1; any other skin
            // keeps the initial 0.
            int type = 0;
            EmSkin skin = AppContext.GetInstance().CurrentSkin;
            switch (skin)
            {
                case EmSkin.Cloud:
                    type = 0;
                    break;
                case EmSkin.Normal:
                    type = 0;
                    break;
                case EmSkin.Rescuer:
                    type = 1;
                    break;
                case EmSkin.DrariBex:
                    type = 1;
                    break;
                default:
                    break;
            }
            // Rows are striped by position, even index one colour and odd another, so after rows
            // are removed the remaining ones must be striped again to keep alternating.
            for (int i = 0; i < processViewData.ProcessList.Count; i++)
            {
                if (type == 0)
                {
                    if (i % 2 == 0)
                    {
                        processViewData.ProcessList[i].Color = "#1995BCD7";
                    }
                    else if (i % 2 != 0)
                    {
                        processViewData.ProcessList[i].Color = "#FFFFFF";
                    }
                }
                else if (type == 1)
                {
                    if (i % 2 == 0)
                    {
                        processViewData.ProcessList[i].Color = "#364041";
                    }
                    else if (i % 2 != 0)
                    {
                        processViewData.ProcessList[i].Color = "#00000000";
                    }

                }
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The Deactivated handler is attached once the native window source exists.
            this.Deactivated += WProcessAcc_Deactivated;
        }

        private void WProcessAcc_Deactivated(object sender, EventArgs e)
        {

        }

        #endregion
        /// <summary>
        /// Runs on the UI thread after the load-time query: it stops the loading storyboard, hides
        /// the spinner, rebuilds the list from result_int and result_string, and shows either the
        /// list or the empty panel.
        /// </summary>
        public void GetProcessInfo()
        {

            // Stop Loading Animation.
            Storyboard loadingAnimation = this.Resources["Storyboard_Loading"] as Storyboard;
            LogHelper.WriteLog("执行动画");
            if (loadingAnimation != null)
            {
                LogHelper.WriteLog("动画停止");
                loadingAnimation.Stop();
            }
            spLoad.Visibility = Visibility.Collapsed;
            // Calls the overload that parses the stored JSON into the bound collection.
            GetProcessInfo(processViewData.ProcessList);
            SetUIByProcessInfo();
            // Striping is applied after the list is filled, so each new row gets its colour.
            SetZeBarEffect();
            //Reset accelate.
            accelerate.IsEnabled = false;

        }

        /// <summary>
        /// 进程清理后　设置加速显示界面
        /// </summary>
        private void SetUIByProcessInfo()
        {
            // An empty list shows the totalClear panel and close button in place of the list; a
            // non-empty list shows the list and hides both.
            if (processViewData.ProcessList.Count == 0)
            {
                textClear1.Text = "无可加速项";//无可优化项
                processListView.Visibility = Visibility.Collapsed;
                spLoad.Visibility = Visibility.Collapsed;
                totalClear.Visibility = Visibility.Visible;
                close.Visibility = Visibility.Visible;
            }
            else
            {
                textClear1.Text = "无可加速项";
                processListView.Visibility = Visibility.Visible;
                spLoad.Visibility = Visibility.Collapsed;
                totalClear.Visibility = Visibility.Collapsed;
                close.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 线程执行完毕后，回到主线程中，设置UI界面信息
        /// </summary>
        public void GoBackToMainThread()
        {
            //从数据源中清除杀掉的条目
            List<int> indexList = new List<int>();
            // Only items KillProcess marked as killed are mapped back to their row positions;
            // failed kills keep their rows.
            foreach (var item in killed)
            {
                if (item.isKilled)
                {
                    int index = killProcessMap[item];
                    indexList.Add(index);
                }
            }
            //--------------从小到大排序---------
            indexList.Sort();
            RemoveKilledeProcessData(indexList);
            // The remaining rows are striped again in their new order.
            SetZeBarEffect();
            // These assignments all run in one UI-thread pass, so only the last values written
            // before the dispatcher renders are shown.
            accelecrateStatus = Status.Accelecrating;
            currentPos.Text = "加速中";
            additionInfo.Text = "加速进行中";
            accelerate.Content = "正在加速...";
            accelerate.Content = "深度加速";

            // killedRatio below 15 gives Low and 15 or more gives Middle; for example 20 gives
            // Middle. If no row with Visible set remains, Total overrides either.
            AccelerateEffect aeffect = AccelerateEffect.Low;
            if (killedRatio < MEMORY_CLEAR_RATIO_THRESHOLD)
            {
                aeffect = AccelerateEffect.Low;
            }
            else if (killedRatio >= MEMORY_CLEAR_RATIO_THRESHOLD)
            {
                aeffect = AccelerateEffect.Middle;
            }
            //如已没有应用可加速 直接切换到全面加速界面
            if (processViewData.ProcessList.Where(item => item.Visible == true).Count() == 0)
            {
                aeffect = AccelerateEffect.Total;
            }

            MEMORYSTATUSEX memSt = new MEMORYSTATUSEX();
            GetMemoryStatus(memSt);
            double memUsage = (memSt.ullTotalPhys - memSt.ullAvailPhys) / 1048576;
            switch (aeffect)
            {
                //低档 清理效果 清理内存腾出空间(MB) 小于15%
                case AccelerateEffect.Low:
                    {
                        currentPos.Text = "内存清理完成啦！";
                        currentPos_a.Visibility = Visibility.Hidden;
                        currentPos_b.Visibility = Visibility.Hidden;
                        // Freed memory is shown in whole MB, so 123.6 MB is shown as 124.
                        additionInfo.Text = string.Format("腾出了{0}MB内存", killedMemory.ToString("0"));
                        break;
                    }

                //中档 清理超过15% 由于此时没有超过15%的
                //可清理进程 所以不会显示中等效果清理
                case AccelerateEffect.Middle:
                    {
                        // Convert.ToInt32 rounds to the nearest integer, with halves going to the
                        // even neighbour.
                        currentPos.Text = string.Format("已清理{0}%的内存占用", Convert.ToInt32(killedRatio));
                        currentPos_a.Visibility = Visibility.Hidden;
                        currentPos_b.Visibility = Visibility.Hidden;
                        additionInfo.Text = "快夸我";
                        break;
                    }
                //高档 仅出现再也无可清理进程的时刻
                case AccelerateEffect.Total:
                    {
                        currentPos.Text = "运行程序全部清理干净";
                        currentPos_a.Visibility = Visibility.Hidden;
                        currentPos_b.Visibility = Visibility.Hidden;
                        additionInfo.Text = "横扫千军棒棒哒";
                        // A ratio that rounds to 0 is shown as 1%, so this message never reports
                        // 0%; for example 0.3 becomes 0 and is shown as 1.
                        textClear1.Text = string.Format("已干掉{0}%内存占用",Convert.ToInt32(killedRatio)==0 ? 1 :Convert.ToInt32(killedRatio));
                        processListView.Visibility = Visibility.Collapsed;
                        spLoad.Visibility = Visibility.Collapsed;
                        totalClear.Visibility = Visibility.Visible;
                        close.Visibility = Visibility.Visible;
                        break;
                    }

            }
            // RefreshAccButton sets accelecrateStatus again from the checked rows that remain, so
            // this value is replaced right away with CanAccelecrate or CanNotAccelecrate.
            accelecrateStatus = Status.Accelecrated;
            RefreshAccButton(new object(), new RoutedEventArgs());
            SetBall_Word_Color();
        }
        #region DALE
        /// <summary>
        /// Dotnet Method
        /// </summary>
        /// <param name="processList">Input The Process Info List</param>
        private void GetProcessInfo(ObservableCollection<ProcessModel> processList)
        {
            Console.WriteLine("获取进程信息");

            // Clearing first makes each call replace the rows rather than append to them.
            if (processList.Count != 0)
            {
                processList.Clear();
            }
            int result = this.result_int;
            LogHelper.WriteLog("获取进程信息 result=" + result);
            // -1 means the first call's buffer was too short. The call is repeated here on the UI
            // thread with twice BUFFER_LEN.
            if (result == -1)
            {
                StringBuilder buf = new StringBuilder("", BUFFER_LEN * 2);

                LogHelper.WriteLog(string.Format("调用WrapPlugin.dll 函数名[GetAcceProcess] 参数buffer[{0} 参数BUFFER_LEN[{1}]", buf.ToString(), buf.Capacity.ToString()));
                try
                {
                    result = APIWraper.GetAcceProcess(buf, buf.Capacity);//展示进程信息
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(string.Format("调用WrapPlugin.dll 异常[{0}]", ex.Message));
                }
                LogHelper.WriteLog(string.Format("调用WrapPlugin.dll 函数名[GetAcceProcess] 返回值[{0}]", result.ToString
                    ()));
                // The buffer text is stored whatever the retry returned; it is parsed only if
                // result is now 0.
                result_string = buf.ToString();
            }
            if (result == 0)
            {
                LogHelper.WriteLog("获取进程信息 成功");
                string jsonString = result_string;
                // A parse failure is logged and leaves root null, which results in an empty list
                // and no exception.
                JObject root = null;
                try
                {
                    LogHelper.WriteLog("获取进程信息 parser begin ");
                    root = JObject.Parse(jsonString);
                    LogHelper.WriteLog(string.Format("After parsered json. root {0}", root.ToString()));
                    LogHelper.WriteLog("获取进程信息 parser end ");
                }
                catch (Exception px)
                {
                    LogHelper.WriteLog("获取进程信息ex " + px.Message);
                }
                JArray processesInfo = null;
                if (root != null)
                {
                    LogHelper.WriteLog("root != null");
                    // A missing "groupInfos" key gives null and no rows; the key must hold a JSON
                    // array for the cast to succeed.
                    processesInfo = (JArray)root["groupInfos"];
                }
                else
                {
                    LogHelper.WriteLog("root == null");
                }
                LogHelper.WriteLog("获取进程信息 after  Parse");
                if (processesInfo != null)
                {
                    LogHelper.WriteLog("processesInfo is not Null Go to Loop.");
                    foreach (var jsonItem in processesInfo)
                    {
                        // Entries whose title contains either of these two texts are skipped and
                        // never offered for killing.
                        if (((string)jsonItem["title"]).Contains("SpeedBall") ||
                            ((string)jsonItem["title"]).Contains("GameSetting"))
                        {
                            continue;
                        }
                        ProcessModel pm = new ProcessModel();
                        pm.Name = (string)jsonItem["title"];
                        pm.Icon = (string)jsonItem["icon"];
                        //json数据中，单位为字节
                        double memUsage_ByByte = Convert.ToDouble(jsonItem["memUsage"]);
                        LogHelper.WriteLog(string.Format("memUsage_ByByte:{0}", memUsage_ByByte));
                        // A true result means the value is now in MB, otherwise in KB; for example
                        // 5,242,880 bytes becomes "5.00" MB and 8,000 bytes becomes "7.81" KB.
                        if (TransfromValue(ref memUsage_ByByte))
                        {
                            pm.Size = memUsage_ByByte.ToString("0.00");
                            pm.SizeUnit = "MB";
                            LogHelper.WriteLog(string.Format("单位转换成-MB内存:{0},unit:{1}", pm.Size, pm.SizeUnit));
                        }
                        else
                        {
                            pm.Size = memUsage_ByByte.ToString("0.00");
                            pm.SizeUnit = "KB";
                            LogHelper.WriteLog(string.Format("单位转换成-KB内存:{0},unit:{1}", pm.Size, pm.SizeUnit));
                        }
                        // The index text is later parsed with Convert.ToInt32 in Accele_Click, so
                        // it must hold an integer.
                        pm.GId = (string)jsonItem["index"];
                        LogHelper.WriteLog(string.Format("Name:{0},Icon:{1},Size:{2},Unit:{3}", pm.Name, pm.Icon, pm.Size, pm.SizeUnit));
                        // The filter reads the formatted two-decimal Size text, whatever its unit,
                        // so only rows displayed as "0.00" are dropped; for example 4 bytes gives
                        // 0.0039 KB, shown as "0.00", and is not added.
                        if (Convert.ToDouble(pm.Size) >= 0.009999)
                        {
                            LogHelper.WriteLog(String.Format("不小于0.01 Usage:{0}{1}", pm.Size, pm.SizeUnit));
                            processList.Add(pm);
                        }
                    }
                }
                LogHelper.WriteLog(string.Format("Original:{0}", processesInfo == null ? 0 : processesInfo.Count));
                LogHelper.WriteLog(string.Format("Briveren:{0}", processList.Count));
                LogHelper.WriteLog("获取进程信息 after  end");
            }
            else
            {
                if (-1 == result)
                {
                    LogHelper.WriteLog("获取进程信息 长度不够");
                    Console.WriteLine("获取进程信息 长度不够");
                }
                else if (-2 == result)
                {
                    LogHelper.WriteLog("获取进程信息 没有取到值");
                    Console.WriteLine("获取进程信息 没有取到值");
                }
                else
                {
                    LogHelper.WriteLog("获取进程信息 other");
                }
            }

        }

        private void GetMemoryInfo()
        {
            // memorySize.Text must hold integer text, or Convert.ToInt32 throws.
            int memUsage = Convert.ToInt32(memorySize.Text);
            MemoryState state = MemoryState.Normal;
            // For example 70 gives High and the prompt to close slow processes, while exactly 65
            // stays Normal.
            if (memUsage > MEMORY_THRESHOLD)
            {
                state = MemoryState.High;
            }
            else if (memUsage <= MEMORY_THRESHOLD)
            {
                state = MemoryState.Normal;
            }
            switch (state)
            {
                case MemoryState.Normal:
                    currentPos.Text = "当前内存占用";
                    currentPos_a.Visibility = Visibility.Visible;
                    currentPos_b.Visibility = Visibility.Visible;
                    additionInfo.Text = "可在此关闭卡慢进程哦";
                    break;
                case MemoryState.High:
                    currentPos.Text = "您的资源占用偏高了";
                    currentPos_a.Visibility = Visibility.Collapsed;
                    currentPos_b.Visibility = Visibility.Collapsed;
                    additionInfo.Text = "管家喊你关闭卡慢进程哦！";
                    break;
            }
        }
       
        /// <summary>
        /// Runs on the kill worker thread: it sends each item to the native KillAcceProcess, marks
        /// success in isKilled, and returns through ref arguments the freed MB and its share of
        /// physical memory in use.
        /// </summary>
        private void KillProcess(List<KilledProcessModel> killed, ref double value, ref double percent)
        {
            // With no items the outputs are set to zero and the memory status is not queried.
            if (killed.Count == 0)
            {
                value = 0;
                percent = 0;
                return;
            }
            MEMORYSTATUSEX memSt = new MEMORYSTATUSEX();
            GetMemoryStatus(memSt);
            // The subtraction and division are done on unsigned integers before conversion, so
            // fractional MB are dropped; 8 GiB total with 3 GiB available gives 5120.
            double memUsage = (memSt.ullTotalPhys - memSt.ullAvailPhys) / 1048576;
            double killedMemSize = 0;
            foreach (var item in killed)
            {
                // The native call receives the JSON form of the whole item, including its
                // groupIndex list and size text.
                String jsonString = JsonConvert.SerializeObject(item);
                StringBuilder buf = new StringBuilder(jsonString);
                LogHelper.WriteLog(string.Format("调用WrapPlugin.dll 函数名[KillAcceProcess] 参数[{0}]", jsonString));

                // If KillAcceProcess throws, result stays -1 and the item is handled as not killed.
                int result = -1;
                try
                {
                    
                    result = APIWraper.KillAcceProcess(buf);
                }
                catch (Exception px)
                {
                    LogHelper.WriteLog(px.Message);
                }
                LogHelper.WriteLog(string.Format("调用WrapPlugin.dll 函数名[KillAcceProcess] 返回值[{0}]", result.ToString()));
                // Any result other than 0 and -1 leaves isKilled at whatever value the item
                // already had.
                if (0 == result)
                {
                    item.isKilled = true;
                    // This adds the size of each successfully killed item's row, in MB. Failed kills
                    // add nothing.
                    killedMemSize += processViewData.ProcessList[killProcessMap[item]].SizeInMB();
                    LogHelper.WriteLog(string.Format("Kill process success.[Process Name] : {0}", item.name));

                }
                else if (-1 == result)
                {
                    item.isKilled = false;//失败　进程存在　不影响加速完成
                    LogHelper.WriteLog(string.Format("Kill process failed. [Process Name] : {0}", item.name));
                }

            }

            // For example 512 MB freed out of 5120 MB in use gives 10.
            percent = killedMemSize / memUsage * 100;
            value = killedMemSize;
           
            SetZeBarEffect();
            
        }
        #endregion
        #region Other Event
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //测试代码.
            GetProcessInfo(processViewData.ProcessList);
            Console.WriteLine(String.Format("[Process Num] : {0}", processViewData.ProcessList.Count));
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Console.WriteLine("MouseDDDDDDDDDDDDDown");
                DragMove();
            }
        }
        #endregion
        private void Button_Close(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.深度加速弹窗关闭, null, null, null, null, null, null);
            this.Close();
        }
        /// <summary>
        /// 加速按钮操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Accele_Click(object sender, RoutedEventArgs e)
        {
            /* Get Then Process To Accelecrate Begin*/
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.深度加速弹窗button, null, null, null, null, null, null);
            // Results from a previous run are discarded before the new selection is built.
            if (killed.Count != 0)
            {
                killed.Clear();
            }
            if (killProcessMap.Count != 0)
            {
                killProcessMap.Clear();
            }
            // Each checked row becomes one item whose map value is that row's position; with rows
            // 0 and 2 checked, the map holds those two items mapped to 0 and 2.
            for (int i = 0; i < processViewData.ProcessList.Count; i++)
            {
                if (processViewData.ProcessList[i].IsChecked)
                {
                    KilledProcessModel kp = new KilledProcessModel()
                    {
                        groupIndex = new List<int>() { Convert.ToInt32(processViewData.ProcessList[i].GId) },
                        size = processViewData.ProcessList[i].Size
                    };
                    killed.Add(kp);
                    killProcessMap.Add(kp, i);
                }
            }
            /* Get Then Process To Accelecrate End*/  

            //两处给按钮赋值是因为在dotnet方法执行过程中ＵＩ没有机会刷新
            accelerate.Content = "正在加速..";
            // Disabled until GoBackToMainThread, so a second click cannot clear the lists the
            // worker is reading.
            accelerate.IsEnabled = false;
            //新起线程来进行操作 避免出现背景声相应异常
            Thread t = new Thread(new ThreadStart(ThreadStartingPointKillProcess));
            // The kill calls run on their own background thread and return to the UI through
            // GoBackToMainThread.
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
        }
        /// <summary>
        /// 线程启动后运行点
        /// </summary>
        private void ThreadStartingPointKillProcess()
        {
            // An empty selection skips KillProcess entirely, and killedMemory and killedRatio keep
            // the values they already had.
            if (killed.Count > 0)//运行中进程大于0 说明有应用可进行加速
            {
                accelecrateStatus = Status.CanAccelecrate;
                // The fields are passed by ref, so KillProcess writes its totals straight into
                // this window's state.
                KillProcess(killed, ref killedMemory, ref killedRatio);
            }
            else
            {
                accelecrateStatus = Status.CanNotAccelecrate;
            }

            //回到主线程中设置界面信息
            this.Dispatcher.BeginInvoke(new Action(GoBackToMainThread));
 

        }
        private void MyStoryboard_Completed(object sender, EventArgs e)
        {

        }
        private void Briveren_Animation()
        {

        }
        /// <summary>
        /// Fills the passed MEMORYSTATUSEX in place; a false return from the Win32 call becomes an
        /// exception, so callers get either valid numbers or a throw.
        /// </summary>
        private void GetMemoryStatus(MEMORYSTATUSEX msex)
        {


            if (!WindowsHelper.GlobalMemoryStatusEx(msex))
            {
                throw new Exception("Unable to initalize the GlobalMemoryStatusEx API");
            }
        }

        /// <summary>
        /// remove successed process 
        /// </summary>
        /// <param name="indexList">removed process index</param>
        private void RemoveKilledeProcessData(List<int> indexList)
        {
            LogHelper.WriteLog("inside RemoveKilledeProcessData before Remove");
            LogHelper.WriteLog("loop out");
            // No successful kills means no rows to remove.
            if (indexList.Count == 0)//没有杀掉任何进程
            {
                return;
            }
            //因为接下来的方法是从后开始杀进程的，这样便于
            //进行列表数据跟踪.
            indexList.Reverse();
            foreach (var item in indexList)
            {
                LogHelper.WriteLog("移除： " + processViewData.ProcessList[item].ToStringForDebug());
                processViewData.ProcessList.RemoveAt(item);
            }
            LogHelper.WriteLog("outside RemoveKilledeProcessData after Remove");

        }




        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window the same way the close buttons do.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Enables accelerate if and only if at least one row is checked, and records that as
        /// CanAccelecrate or CanNotAccelecrate; it runs on every click inside the list and after
        /// each kill run.
        /// </summary>
        private void RefreshAccButton(object sender, RoutedEventArgs e)
        {
            accelecrateStatus = Status.CanNotAccelecrate;
            foreach (var item in processViewData.ProcessList)
            {
                // The first checked row is enough, so the loop stops there.
                if (item.IsChecked)
                {
                    LogHelper.WriteLog(item.ToStringForDebug());
                    LogHelper.WriteLog("进程数据表存在IsChecked == true的记录");
                    accelecrateStatus = Status.CanAccelecrate;
                    break;
                }
            }
            if (accelecrateStatus == Status.CanNotAccelecrate)
            {
                LogHelper.WriteLog("更新AccButton状态 Enabled");
                accelerate.IsEnabled = false;
                return;
            }
            if (accelecrateStatus == Status.CanAccelecrate)
            {
                LogHelper.WriteLog("更新AccButton状态 Disabled");
                accelerate.IsEnabled = true;
            }
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Uses the same skin-to-palette mapping as SetZeBarEffect, hides all three level
        /// indicators, then shows one and colours the memory text by MemoryRatio: 35 or less is
        /// low, 36 to 65 middle, above 65 high; for example 50 shows middle.
        /// </summary>
        private void SetBall_Word_Color()
        {
            int type = 0;
            EmSkin skin = AppContext.GetInstance().CurrentSkin;
            switch (skin)
            {
                case EmSkin.Cloud:
                    type = 0;
                    break;
                case EmSkin.Normal:
                    type = 0;
                    break;
                case EmSkin.Rescuer:
                    type = 1;
                    break;
                case EmSkin.DrariBex:
                    type = 1;
                    break;
                default:
                    break;
            }
            low.Visibility = System.Windows.Visibility.Hidden;
            middle.Visibility = System.Windows.Visibility.Hidden;
            high.Visibility = System.Windows.Visibility.Hidden;
            int value = WraperData.GetInstance().MemoryRatio;
            if (type == 0)//设置
            {

                // Palette 0 and palette 1 use the same ranges and differ only in the colours
                // applied.
                if (value <= 35)
                {
                    currentPos.Foreground = new SolidColorBrush(Color.FromRgb(0x00, 0x95, 0x00));
                    currentPos_a.Foreground = new SolidColorBrush(Color.FromRgb(0x00, 0x95, 0x00));
                    currentPos_b.Foreground = new SolidColorBrush(Color.FromRgb(0x00, 0x95, 0x00));
                    low.Visibility = System.Windows.Visibility.Visible;
                }
                else if (value > 35 && value <= MEMORY_THRESHOLD)
                {
                    currentPos.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0x55, 0x00));
                    currentPos_a.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0x55, 0x00));
                    currentPos_b.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0x55, 0x00));
                    middle.Visibility = Visibility.Visible;
                }
                else
                {
                    currentPos.Foreground = new SolidColorBrush(Color.FromRgb(255, 38, 38));
                    currentPos_a.Foreground = new SolidColorBrush(Color.FromRgb(255, 38, 38));
                    currentPos_b.Foreground = new SolidColorBrush(Color.FromRgb(255, 38, 38));
                    high.Visibility = Visibility.Visible;
                }

            }
            else
            {
                if (value <= 35)
                {
                    currentPos.Foreground = new SolidColorBrush(Color.FromRgb(0x3B, 0xEF, 0x3B));
                    currentPos_a.Foreground = new SolidColorBrush(Color.FromRgb(0x3B, 0xEF, 0x3B));
                    currentPos_b.Foreground = new SolidColorBrush(Color.FromRgb(0x3B, 0xEF, 0x3B));
                    low.Visibility = System.Windows.Visibility.Visible;
                }
                else if (value > 35 && value <= MEMORY_THRESHOLD)
                {
                    currentPos.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0x9E, 0x35));
                    currentPos_a.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0x9E, 0x35));
                    currentPos_b.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0x9E, 0x35));
                    middle.Visibility = Visibility.Visible;
                }
                else
                {
                    currentPos.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0x3b, 0x3b));
                    currentPos_a.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0x3b, 0x3b));
                    currentPos_b.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0x3b, 0x3b));
                    high.Visibility = Visibility.Visible;
                }
            }


        }
        /// <summary>
        /// Converts a byte count in place to MB when it is at least 0.0099999 MB (about 10,486
        /// bytes) and returns true; smaller values are converted to KB and it returns false.
        /// </summary>
        private bool TransfromValue(ref double value)
        {

            double valueByMB = value / 1048576;
            if (valueByMB < 0.00999990)
            {
                value = value / 1024;
                return false;
            }
            else
            {
                value = valueByMB;
                return true;
            }
        }
        /// <summary>
        /// Joins the debug string of each row with a newline after each one and writes them all as
        /// a single log entry.
        /// </summary>
        private void LogProcessList(ObservableCollection<ProcessModel> Briveren)
        {
            string sb = "";
            foreach (var process in Briveren)
            {
                sb += process.ToStringForDebug();
                sb += "\n";
            }
            LogHelper.WriteLog(sb);
        }
    }
}
