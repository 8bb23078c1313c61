/*
 * User control whose content comes entirely from its markup, loaded by InitializeComponent; it
 * adds no behaviour of its own.
 */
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

    public partial class WCLogo : UserControl
    {
        public WCLogo()
        {
            this.InitializeComponent();
        }
    }
}

