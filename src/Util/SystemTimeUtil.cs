/*
 * Sets the Windows system clock through kernel32 SetSystemTime, using a SYSTEMTIME built from a
 * DateTime. SetLocalTime converts its argument to UTC and delegates to SetUTCTime. SetUTCTime
 * returns the last Win32 error code.
 */
using System;
using System.Runtime.InteropServices;

namespace AuroraUIComponent.Util
{
    public class SystemTimeUtil
    {
        /// <summary>  
        /// Windows API - Sets the system time.  
        /// </summary>  
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetSystemTime(ref SYSTEMTIME st);

        /// <summary>
        /// Sequential layout keeps these eight 16-bit fields in the Win32 SYSTEMTIME order, so
        /// reordering them breaks the marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public ushort Year;
            public ushort Month;
            public ushort DayOfWeek;
            public ushort Day;
            public ushort Hour;
            public ushort Minute;
            public ushort Second;
            public ushort Milliseconds;
        }

        /// <summary>  
        /// Sets system date and time based on UTC.  
        /// </summary>  
        public static int SetUTCTime(DateTime st)
        {
            // DayOfWeek stays 0 and milliseconds are dropped, so 12:00:05.900 is set as
            // 12:00:05.000.
            SYSTEMTIME sysTime = new SYSTEMTIME();
            sysTime.Year = (ushort)st.Year;
            sysTime.Month = (ushort)st.Month;
            sysTime.Day = (ushort)(st.Day);
            sysTime.Hour = (ushort)st.Hour;
            sysTime.Minute = (ushort)st.Minute;
            sysTime.Second = (ushort)st.Second;
            sysTime.Milliseconds = 0;
            SetSystemTime(ref sysTime);
            // The bool result is discarded; SetLastError = true lets Marshal.GetLastWin32Error
            // report the call's error code instead.
            int err = Marshal.GetLastWin32Error();

            return err;
        }

        /// <summary>  
        /// Sets system date and time based on local.  
        /// </summary>  
        public static int SetLocalTime(DateTime st)
        {
            // ToUniversalTime treats a DateTime of Unspecified kind as local time.
            return SetUTCTime(st.ToUniversalTime());
        }
    }
}
