/*
 * A WPF user control that exposes its Tools collection as a dependency property, so markup can
 * bind or style it; the constructor loads the layout defined in the paired XAML.
 */
#region Imports

using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace BRAVATRO.Shell.Editor
{
  public partial class DrawToolsPane : UserControl
  {
    /// <summary>
    /// Registered with empty metadata, so Tools starts out null and no callback runs when it
    /// changes.
    /// </summary>
    public static readonly DependencyProperty ToolsProperty = DependencyProperty.Register(
        "Tools",
        typeof(IEnumerable),
        typeof(DrawToolsPane),
        new UIPropertyMetadata());

    public DrawToolsPane()
    {
      this.InitializeComponent();
    }

    public IEnumerable Tools
    {
      get { return this.GetValue(ToolsProperty) as IEnumerable; }
      set { this.SetValue(ToolsProperty, value); }
    }
  }
}
