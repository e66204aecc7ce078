/*
 * A container node with no behaviour of its own; ApplyProperties simply defers to
 * ContainerDocumentNode.
 */
using Telranix.DesignSurface;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.AldeTro.DesignSurface.Models
{
	public class GroupDocumentNode : ContainerDocumentNode
	{
		public GroupDocumentNode()
		{
		}

		internal override UIElement ApplyProperties(UIElement element)
		{
			return base.ApplyProperties(element);
		}
	}
}
