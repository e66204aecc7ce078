/*
 * Mirrors the Win32 SYSTEMTIME layout with eight 16-bit fields in its exact order, day of week
 * falling between month and day. Zero clears every field, and ODS formats the value into one line
 * and sends it through Ods.Dbs.ODS.
 */
using System;
using System.Runtime.InteropServices;


namespace SnapImport
{
    public struct SYSTEMTIME
    {
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 Year;
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 Month;
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 DayOfWeek;
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 Day;
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 Hour;
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 Minute;
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 Second;
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 Milliseconds;

        public void Zero()
        {
            Year = Month = DayOfWeek = Day = Hour = Minute = Second = Milliseconds = 0;
        }


        /// <summary>
        /// Numbers print without padding, so Month 4, Hour 9 and Minute 5 appear as 4, 9 and 5, and
        /// Milliseconds 7 prints as .7.
        /// </summary>
        public void ODS([MarshalAs(UnmanagedType.LPTStr)]string callerFn , [MarshalAs(UnmanagedType.LPTStr)]string fieldName)
        {
            // Example: "[main] > cTime == 2015/04/02 13:45:32.59"
            string s = String.Format("[{0}] > {1} == {2}/{3}/{4} {5}:{6}:{7}.{8}", callerFn, fieldName, this.Year, this.Month, this.Day, this.Hour, this.Minute, this.Second, this.Milliseconds);
            Ods.Dbs.ODS(s);
        }
    }
}
