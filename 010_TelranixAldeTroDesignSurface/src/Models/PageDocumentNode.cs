/*
 * Models a page: a white-backed container whose defaults put the transform origin at the top-left
 * corner instead of the centre.
 */
using System.Windows.Media;
using System.Xml.Serialization;
using System.Windows;

namespace Telranix.AldeTro.DesignSurface.Models
{
	public class PageDocumentNode : ContainerDocumentNode
	{
		public PageDocumentNode()
        {
			Background = Brushes.White;
        }

		protected override void SetDefaults()
        {
			base.SetDefaults();
			Background = Brushes.White;
			RenderTransformOrigin = new Point(0, 0);
        }
	}
}
