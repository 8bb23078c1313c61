/*
 * Static helpers for the program's data folder path, design-time checks and debug assertions.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;

namespace SpeedBall
{
    public static class GlobleVeriable
    {
        /// <summary>The program's data folder, beside the suite's profiles.</summary>
        public static string GetAppDataPath()
        {
            return Environment.GetEnvironmentVariable("LocalAppData") + "\\evritra\\devicecenter\\SpeedBall";
        }

        public static bool IsDesignMode(DependencyObject element)
        {
            return DesignerProperties.GetIsInDesignMode(element);
        }

        public static void Assert(bool condition)
        {
            // Debug.Assert runs only in DEBUG builds, so release builds skip the check.
            Debug.Assert(condition);
        }
    }
}
