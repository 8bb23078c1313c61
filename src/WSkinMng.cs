using System.Windows;
using System.Windows.Controls;

namespace SpeedBall
{
    /// <summary>The skin centre ("cmd_skin"): a button for each skin; the one picked is applied and saved.</summary>
    public class WSkinMng : Window
    {
        public WSkinMng()
        {
            Title = "皮肤中心";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(12) };
            AddSkin(panel, "默认", EmSkin.Normal);
            AddSkin(panel, "云朵", EmSkin.Cloud);
            AddSkin(panel, "DrariBex", EmSkin.DrariBex);
            AddSkin(panel, "救援者", EmSkin.Rescuer);
            Content = panel;
        }

        private void AddSkin(Panel panel, string name, EmSkin skin)
        {
            var button = new Button { Content = name, Margin = new Thickness(6), Padding = new Thickness(16, 8, 16, 8) };
            button.IsEnabled = AppContext.GetInstance().CurrentSkin != skin;
            button.Click += (sender, e) =>
            {
                SkinManager.GetInstance().ApplySkin(skin);
                Close();
            };
            panel.Children.Add(button);
        }
    }
}
