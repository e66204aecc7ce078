using System;
using System.Globalization;


namespace Telranix.Controls
{
    /// <summary>
    /// Provides helper functions on enumeration types.
    /// </summary>
    internal static class EnumUtils
    {
        #region Methods

        /// <summary>
        /// Checks a given enum field(s) if it is set.
        /// </summary>
        /// <remarks>
        /// <para>If you pass more than one bit to the check parameter
        /// this method will check if <b>all</b> bits are set.</para>
        /// </remarks>
        public static bool IsBitSet<T>(T value, T check)
            where T : IConvertible
        {
            // Both values are converted to int, so flags above the int range are not supported.
            int iValue = value.ToInt32(CultureInfo.InvariantCulture);
            int iCheck = check.ToInt32(CultureInfo.InvariantCulture);

            // All bits of check must be set. Example: value 5 with check 4 is true, and a check of
            // 0 is always true.
            return (iValue & iCheck) == iCheck;
        }

        /// <summary>
        /// Checks if the given value is one of the defined enum types.
        /// </summary>
        public static bool IsValid<T>(T value)
        {
            return Enum.IsDefined(typeof (T), value);
        }
        #endregion
    }
}
