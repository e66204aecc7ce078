/*
 * Marks a property, once and without inheritance, with a binding name plus either a namespace
 * string or an owner type, depending on the constructor. The other member stays null unless it is
 * set.
 */
using System;

namespace Telranix.MediaExpert.Editor.PropertySystem
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
	public sealed class PropertyBindingAttribute : Attribute
	{
		public PropertyBindingAttribute(string name, string ns)
		{
			Name = name;
			Namespace = ns;
		}

		public PropertyBindingAttribute(string name, Type ownerType)
		{
			Name = name;
			OwnerType = ownerType;
		}

		public string Name { get; set; }

		public string Namespace { get; set; }

		public Type OwnerType { get; set; }
	}
}
