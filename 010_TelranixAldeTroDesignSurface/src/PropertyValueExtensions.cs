using System.Reflection;

namespace Telranix.AldeTro.DesignSurface
{
    public static class PropertyValueExtensions
    {
        /// <summary>
        /// Sets the public property of that name on any object (a transform, an effect), as the
        /// template reader copies attributes onto them. An unknown name throws.
        /// </summary>
        public static void SetPropertyValue(this object target, string propertyName, object value)
        {
            PropertyInfo property = target.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
                throw new System.MissingMemberException(target.GetType().FullName, propertyName);
            property.SetValue(target, value, null);
        }
    }
}
