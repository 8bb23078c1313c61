/*
 * Guide popup that, once loaded, sits 15 units right of and below the text search view and shows
 * one of four panels, chosen by whether the UI pattern is Pad and whether the layout uses the
 * small style. Each button handler records its own click event code through BigDataMethod and then
 * closes the window with the base class's animated close. The two switch buttons first ask
 * AppManager to show the widget view or the suspend view. A show event is recorded on load and,
 * when IsAutoClosed is set, again on unload.
 */
namespace SpeedBall.Widget
{
    using Evritra.BigData;
    using System;
    using AppContext = SpeedBall.AppContext;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Annotations;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;

    public partial class MentorWindows : MsgWindow
    {
        public MentorWindows()
        {
            this.InitializeComponent();
            base.PinLevel = EmPinLevel.MentorShow;
        }

        private void btnIKnow_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0050", null, null, null, null, null, null);
            base.AnimatClose();
        }

        private void btnSwitch_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0051", null, null, null, null, null, null);
            // The widget view is requested before AnimatClose is called, so it is asked for while
            // this window is still open.
            AppManager.GetInstance().ShowWidgetView();
            base.AnimatClose();
        }

        private void btnSwitchToSus_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0056", null, null, null, null, null, null);
            AppManager.GetInstance().ShowSuspendView();
            base.AnimatClose();
        }

        private void btnWidgetClose_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0057", null, null, null, null, null, null);
            base.AnimatClose();
        }

        private void btnWidOk_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0055", null, null, null, null, null, null);
            base.AnimatClose();
        }

        private void mentorWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only an automatic close is logged here, because closes through the buttons have
            // already recorded a click event. The event code follows the same Pad test that chose
            // the panel on load.
            if (base.IsAutoClosed)
            {
                if (AppContext.GetInstance().UIPattern == EmUIPattern.Pad)
                {
                    BigDataMethod.showEvent("S0052", null, null, null, null, null, null);
                }
                else
                {
                    BigDataMethod.showEvent("S0058", null, null, null, null, null, null);
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WTextSearchView textSearchView = AppManager.GetTextSearchView();
            // Placement is taken once, at load, as an offset of 15 from the text search view's
            // top-left corner. For example, a view at (200, 100) puts this window at (215, 115).
            base.Top = textSearchView.Top + 15.0;
            base.Left = textSearchView.Left + 15.0;
            // All four panels are collapsed first, so exactly one is visible after the branches
            // below, whatever the markup sets.
            this.suspendBig.Visibility = Visibility.Collapsed;
            this.widgetBig.Visibility = Visibility.Collapsed;
            this.suspendSmall.Visibility = Visibility.Collapsed;
            this.widgetSmall.Visibility = Visibility.Collapsed;
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Pad)
            {
                if (!Common.LayoutManager.GetInstance().IsSmallStyle)
                {
                    this.suspendBig.Visibility = Visibility.Visible;
                }
                else
                {
                    this.suspendSmall.Visibility = Visibility.Visible;
                }
                BigDataMethod.showEvent("S0049", null, null, null, null, null, null);
            }
            else
            {
                if (!Common.LayoutManager.GetInstance().IsSmallStyle)
                {
                    this.widgetBig.Visibility = Visibility.Visible;
                }
                else
                {
                    this.widgetSmall.Visibility = Visibility.Visible;
                }
                BigDataMethod.showEvent("S0054", null, null, null, null, null, null);
            }
        }
    }
}
