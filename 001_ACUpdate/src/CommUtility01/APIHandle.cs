/*
 * Win32 P/Invoke declarations used to verify credentials. LogonUserA sets the last error so
 * callers can read it through Marshal.GetLastWin32Error, and CloseHandle releases the token it
 * returns.
 */
using System.Runtime.InteropServices;

namespace CommUtility01
{
    class APIHandle
    {
        [DllImport("Advapi32.dll", SetLastError = true)]
        public extern static int LogonUserA(string Username, string Domain, string Password, uint LogonType, uint LogonProvider, ref System.IntPtr pToken);

        [DllImport("Kernel32.dll")]
        public extern static uint GetLastError();

        [DllImport("Kernel32.dll")]
        public extern static int CloseHandle(System.IntPtr handle);
    }
}
