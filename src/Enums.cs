namespace SpeedBall
{
    /// <summary>
    /// State of the ball. Stored as an int in the "laststate" setting. Ball, Rest and Sleeping
    /// all name the idle ball: SaveLocation stores the busy modes as Rest, which must restore to
    /// a ball that takes clicks and drags.
    /// </summary>
    public enum EmBallMode
    {
        Normal = 0,
        Ball = Normal,
        Rest = Normal,
        Sleeping = Normal,
        Accelerating,
        Draging,
        LVA_Listen,
        Tie_Left,
        Tie_Rigth,
        Tie_Top
    }

    /// <summary>
    /// The two UI patterns: the floating ball with its hover panel (under five names) and the
    /// desktop widget. Stored as an int in the "laststate" setting.
    /// </summary>
    public enum EmUIPattern
    {
        Normal = 0,
        Ball = Normal,
        Common = Normal,
        Suspend = Normal,
        Pad = Normal,
        Widget = 1
    }

    public enum EmSkin
    {
        Normal,
        DrariBex,
        Rescuer,
        Cloud
    }

    /// <summary>Light for the pale skins (Normal, Cloud), Dark for the others.</summary>
    public enum EmLightStyle
    {
        Light,
        Dark
    }

    /// <summary>
    /// Why a window pins its host. MentorShow ranks highest: a mentor pin is released only by
    /// the mentor window itself.
    /// </summary>
    public enum EmPinLevel
    {
        OtherViewShow,
        TextSearchBlock,
        SelfClose,
        MentorShow
    }

    public enum EmMessage
    {
        OfficeFind,
        LongTimeWork
    }

    public enum EmAccelerater
    {
        MainBall,
        SuspendView,
        MessageView,
        PowerSave
    }

    public enum EmUIState
    {
        Null = 0,
        Hide,
        Showing,
        Show,
        ShowPreviewHide,
        Hiding
    }

    public enum EmHideReason
    {
        Immediately,
        CloseBtn,
        Force,
        LongIdle,
        MouseLeave,
        Deactive
    }

    public enum emActive
    {
        None,
        SearchView,
        WebBrowser
    }

    public enum EmInnerState
    {
        Normal,
        TopSpeed
    }

    public enum EmMsgInfo
    {
        Normal,
        Garbage,
        Battery,
        Startup
    }

    public enum EmEntrance
    {
        Ball,
        SearchPanel
    }

    public enum EMWindowType
    {
        TextSearchView
    }

    public enum FailReason
    {
        None,
        Empty,
        ItemExist,
        Repeat = ItemExist,
        FileNotExist,
        UrlPathError
    }

    public enum MTaskState
    {
        None,
        Run,
        Finish,
        Cancel
    }

    public enum WebErrorCode
    {
        None,
        Other,
        PageNotFound,
        NetDisconnect
    }

    public enum WebExtType
    {
        None,
        Xiangxiu,
        Calender,
        Weather
    }

    /// <summary>Win32 registry view flags, OR-ed into the access mask.</summary>
    public enum RegSAM
    {
        WOW64_64Key = 0x0100,
        WOW64_32Key = 0x0200
    }

    /// <summary>Values of the native GetBrowserPolicy; a failure gives Default.</summary>
    public enum EmBroswerPolicy
    {
        Default = 0,
        EvritraBrowser,
        EdgeBrowser
    }

    /// <summary>The saved web-content choice: -1 when never saved.</summary>
    public enum EmXiangxiuPolicyNewMethod
    {
        Nodata = -1,
        Closed = 0,
        Opened = 1
    }

    public enum WM
    {
        CLOSE = 0x0010
    }

    /// <summary>Return codes of WSSoftwarePlugin's GetInstallSoftwareInfo and CreateFileIcon.</summary>
    public enum API_ERROR_CODE
    {
        CIP_APPMGR_SUCCESS = 0,
        CIP_APPMGR_ERROR_BUFFER_TOO_SMALL,
        CIP_APPMGR_ERROR_NULL_BUFFER,
        CIP_APPMGR_ERROR_INVALID_ARGUMENT,
        CIP_APPMGR_ERROR_FILE_CREATED,
        CIP_APPMGR_ERROR_FILENAME_INVALID
    }
}
