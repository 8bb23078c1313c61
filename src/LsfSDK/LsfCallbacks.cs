using System.Runtime.InteropServices;

namespace LsfSDK
{
    /// <summary>Called by LsfSdk.dll with a CALLBACK_RESULT when a login ends.</summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void LOGIN_CALLBACK(int result);

    /// <summary>Called by LsfSdk.dll with a CALLBACK_RESULT when a logout ends.</summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void LOGOUT_CALLBACK(int result);
}
