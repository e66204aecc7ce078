using System;

namespace Telranix.Controls
{
    /// <summary>
    /// How <see cref="TimeSpanStringConverter"/> writes a time; the flags combine (the converter parameter takes
    /// them as "NoLeadingZeros, TenthSecond").
    /// </summary>
    [Flags]
    public enum ConverterMode
    {
        /// <summary>HH:MM:SS.mmm</summary>
        Normal = 0,
        /// <summary>Seconds rounded, no fraction.</summary>
        NoMilliSeconds = 1,
        /// <summary>Zero hours and minutes left out.</summary>
        NoLeadingZeros = 2,
        /// <summary>One digit of fraction.</summary>
        TenthSecond = 4
    }
}
