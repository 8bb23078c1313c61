/*
 * Runs a reminder pop-up placed beside the main window, pins the host UI while it shows, and sends
 * show and auto-close events to BigDataMethod according to its message type. SetMessageData should
 * run before the window loads so messageType picks the event codes, and SetHost before
 * MsgWindow_Loaded so the pin reaches the host. Hiding releases the pin. The window animates
 * closed when a text search view pops up or either button is clicked.
 */
using System; using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Evritra.BigData; using SpeedBall.Common; using SpeedBall.ViewModel;

namespace SpeedBall.Widget {
/// <summary>WReminder.xaml 的交互逻辑</summary>
public partial class WReminder:MsgWindow { private IUIPinup uihost; const Int32 X_OffSet=30; //离父窗口左侧距离
public EmMessage messageType;

public WReminder() { InitializeComponent();
    OnShowCompleted+=WReminder_OnShowCompleted;
    OnHideCompleted+=WReminder_OnHideCompleted;
    this.Loaded+=WReminder_Loaded;
    this.Unloaded+=WReminder_Unloaded; }

/// <summary>
/// The pop-up subscription made here is paired with its removal in Unloaded, so the LayoutManager
/// singleton stops calling this window once it unloads.
/// </summary>
private void WReminder_Loaded(object sender, RoutedEventArgs e) { if(this.messageType==EmMessage.OfficeFind) { BigDataMethod.showEvent("S0037"); } else if(this.messageType==EmMessage.LongTimeWork) { BigDataMethod.showEvent("S0043"); } LayoutManager.GetInstance().OnNewWindowPoped+=WReminder_OnNewWindowPoped;
    WatcherOffice.GetInstance().SleepMinutes(ConfigFacade.MSG_DISPLAY_TIMEOUT);
}

/// <summary>
/// Close events are sent only when IsAutoClosed is set; a close by any other path records no event.
/// </summary>
private void WReminder_Unloaded(object sender, RoutedEventArgs e) { if(this.IsAutoClosed) { if(this.messageType==EmMessage.OfficeFind) { BigDataMethod.showEvent("S0041"); } else if(this.messageType==EmMessage.LongTimeWork) { BigDataMethod.showEvent("S0047"); } } LayoutManager.GetInstance().OnNewWindowPoped-=WReminder_OnNewWindowPoped;
}

private void WReminder_OnNewWindowPoped(EMWindowType arg1, Int32 arg2) { if(arg1==EMWindowType.TextSearchView) AnimatClose(); }

private void WReminder_OnHideCompleted(object sender, EventArgs e) { ReleasePin(); }

private void WReminder_OnShowCompleted(object sender, EventArgs e) { }

private void MsgWindow_Loaded(object sender, RoutedEventArgs e) { WndHelper.TieWnd(this,MainWindow.GetInstance(),true); this.Left+=X_OffSet;

    // Pinning before AnimatShow keeps the host pinned for the whole show animation.
    PinUp();
    AnimatShow(); }

/// <summary>
/// uihost stays null if SetHost was never called, and the null-conditional calls then do nothing.
/// </summary>
internal void SetHost(IUIPinup host) { this.uihost=host; } void PinUp() { this.uihost?.SetPinup(EmPinLevel.OtherViewShow); } void ReleasePin() { this.uihost?.UnSetPinup(EmPinLevel.OtherViewShow); }

private void ShowSearch_Click(Object sender,RoutedEventArgs e) {
     AnimatClose(); } private void NoRemind_Click(Object sender,RoutedEventArgs e) {
     AnimatClose(); }

/// <summary>
/// Message types other than OfficeFind and LongTimeWork send no events in Loaded or Unloaded.
/// </summary>
internal void SetMessageData(MessageViewModel mv) { this.DataContext=mv; this.messageType=mv.Model.MessageType; } } }
