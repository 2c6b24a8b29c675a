/*
 * Declares a P/Invoke binding to GetPortsName in devcon_dll.dll for managed callers.
 */
using System;
using System.Runtime.InteropServices;

namespace devcon_dlls
{
    public class devcon_dlls
    {
        /// <summary>
        /// Strings are marshalled as ANSI; SetLastError lets callers read the native last-error
        /// value through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("devcon_dll.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetPortsName(
            string VendorName,
        string Path,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 2)]
			        int[] PortNum, 
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 2)]
			        int[] index,
             ref IntPtr count);
    }
}
