namespace Telranix.AldeTro.DesignSurface.Models
{
  using System.Windows;
  using Telranix.DesignSurface;
  using System.ComponentModel;
  using Telranix.Core;
  using System.Windows.Media;

  /// <summary>
  /// Document node for media content. The constructor sets non-null defaults.
  /// </summary>
  public class MediaDocumentNode : Base2DDocumentNode
  {
    public MediaDocumentNode()
    {
      BrushRelativeTransform = new CompositeTransform();
      // Matches the DefaultValue attribute, so a new node and a serializer that omits default
      // values agree.
      Stretch = Stretch.Fill;
    }
    /// <summary>
    /// Gets or sets the path.
    /// </summary>
    /// <value>
    /// The path.
    /// </value>
    public string Path { get; set; }

    /// <summary>
    /// Gets or sets the copyright.
    /// </summary>
    /// <value>
    /// The copyright.
    /// </value>
    public string Copyright { get; set; }

    /// <summary>
    /// Gets or sets a value indicating how the image is stretched to fill the rectangle.
    /// </summary>
    /// <value>
    /// The stretch.
    /// </value>
    [DefaultValue(Stretch.Fill)]
    public Stretch Stretch { get; set; }

    public CompositeTransform BrushRelativeTransform { get; set; }
  }
}
