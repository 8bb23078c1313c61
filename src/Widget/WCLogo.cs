namespace SpeedBall.Widget
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Annotations;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;

    /// <summary>
    /// Control showing a logo with the title text in txtTitle.
    /// </summary>
    public class WCLogo : UserControl, IComponentConnector
    {
        internal TextBlock txtTitle;
        private bool _contentLoaded;

        public WCLogo()
        {
            this.InitializeComponent();
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Uri resourceLocator = new Uri("/SpeedBall;component/widget/wclogo.xaml", UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Only id 1 maps to an element; any other id just marks content as loaded.
            if (connectionId == 1)
            {
                this.txtTitle = (TextBlock) target;
            }
            else
            {
                this._contentLoaded = true;
            }
        }
    }
}
