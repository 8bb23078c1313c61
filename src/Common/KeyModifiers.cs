using System;

namespace SpeedBall.Common
{
    /// <summary>The Win32 MOD_ flags that RegisterHotKey takes.</summary>
    [Flags]
    public enum KeyModifiers
    {
        Alt = 1,
        Control = 2
    }
}
