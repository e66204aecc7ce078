using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace System
{
    /// <summary>
    /// Converts a the string representation of vertion back the the object representation
    /// </summary>
    public class VersionConverter : TypeConverter
    {
        /// <summary>
        /// Determines if the conversion can acurre
        /// </summary>
        /// <param name="context">Used for type reference</param>
        /// <param name="sourceType">Used for type refrerence</param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only the string type is accepted; every other source type, including ones that carry
            // a version in another form, reports false so the framework falls back to its default
            // handling.
            TypeCode typeCode = System.Type.GetTypeCode(sourceType);

            if (typeCode == TypeCode.String)
                return true;
            else
                return false;
        }

        /// <summary>
        /// To allow the conversion, is used for type reference
        /// </summary>
        /// <param name="typeDescriptorContext">type reference</param>
        /// <param name="destinationType">type reference</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext typeDescriptorContext, Type destinationType)
        {
            // Only string is offered as a target; converting to any other type is left to the base
            // converter.
            return destinationType == typeof(string);
        }

        /// <summary>
        /// Convert the src to destType
        /// </summary>
        /// <param name="context">type reference</param>
        /// <param name="culture">type reference</param>
        /// <param name="value">this is what you want to convert to the destType</param>
        /// <param name="destinationType">destination type</param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                                        object value, Type destinationType)
        {
            // Both checks are needed: a non-Version value or a non-string target goes to the base
            // class, which handles null and ToString conversions itself.
            if (value is Version && destinationType == typeof(string))
                return ((Version)value).ToString();
            // The base converter throws NotSupportedException for pairs it cannot handle.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Performs the conversion (expects the version number in string).
        /// </summary>
        /// <param name="context">type reference</param>
        /// <param name="culture">type reference</param>
        /// <param name="value">type reference</param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The Version constructor throws on null-free malformed text such as "1" or "a.b", so
            // invalid strings surface as exceptions rather than a default value.
            if (value is string)
                return new Version((string)value);
            //try to make this throw a nice error explanation
            return base.ConvertFrom(context, culture, value);
        }
    }
}
