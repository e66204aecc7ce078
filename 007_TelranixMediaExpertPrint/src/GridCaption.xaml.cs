/*
 * Edits the caption settings of an AQPrinterFactory: caption position, font family and size, bold,
 * italic, underline, alignment, colour, and which metadata kinds appear in the caption. The
 * constructor fills the metadata checklist. Install must then be given the factory. It stores the
 * factory and copies its current values into the controls, and each event handler writes later
 * user changes back to that same factory. Handlers that check for a null factory ignore events
 * raised before Install runs.
 */
namespace Telranix.MediaExpert.Print
{
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using Telranix.MediaExpert.Print.Controls;
  using Telranix.MediaExpert.Print.Properties;

  /// <summary>
  /// Interaction logic for GridCaption.xaml
  /// </summary>
  public partial class GridCaption : UserControl
  {
    /// <summary>
    /// Null until Install runs. The selection and metadata-checklist handlers return early while it
    /// is null.
    /// </summary>
    AQPrinterFactory _factory;

    public GridCaption()
    {
      InitializeComponent();

      // NodeData stores each MetaDataType as a long so that cbcMetadataType_CheckBoxChanged can
      // cast it back. Only Filename starts selected.
      var nodes = new ObservableCwcbNodeList
                    {
                      new CwcbNode(Properties.Resources.Filename) {IsSelected = true, NodeData = (long) MetaDataType.Filename},
                      new CwcbNode(Properties.Resources.Tags) {IsSelected = false, NodeData = (long) MetaDataType.Tags},
                      new CwcbNode(Properties.Resources.Description) {IsSelected = false, NodeData = (long) MetaDataType.Description},
                      new CwcbNode(Properties.Resources.Title) {IsSelected = false, NodeData = (long) MetaDataType.Title},
                      new CwcbNode(Properties.Resources.Subject) {IsSelected = false, NodeData = (long) MetaDataType.Subject},
                      new CwcbNode(Properties.Resources.CameraModelAndMaker) {IsSelected = false, NodeData = (long) MetaDataType.CameraModelAndMaker},
                      new CwcbNode(Properties.Resources.DateTaken) {IsSelected = false, NodeData = (long) MetaDataType.DateTaken}
                    };
      // The checklist handler reads ItemsSource back as an ObservableCwcbNodeList. If a different
      // list type were assigned here, that handler would return without updating the factory.
      cbcMetadataType.ItemsSource = nodes;
      cbcMetadataType.DataContext = nodes;
    }

    public void Install(AQPrinterFactory factory)
    {
      _factory = factory;

      // Fonts are matched by their Source name rather than by reference. If no item matches, the
      // current selection is kept.
      foreach (FontFamily f in cmbFont.Items)
      {
        if ((f != null) && (_factory.CaptionFontFamily != null) && (f.Source == _factory.CaptionFontFamily.Source))
        {
          cmbFont.SelectedItem = f;
          break;
        }
      }

      int fs;
      // Each size item holds its size as a string in DataContext. For example, "12" is parsed to
      // 12 and selected when CaptionHeight is 12. A non-numeric string makes int.Parse throw.
      foreach (ComboBoxItem f in cmbFontSize.Items)
      {
        if ((f != null) && (f.DataContext != null))
        {
          fs = int.Parse(f.DataContext as string);
          if (fs == _factory.CaptionHeight)
            cmbFontSize.SelectedItem = f;
        }
      }

      clbtnCaption.Background = new SolidColorBrush(_factory.CaptionColor);
      // The enum is cast straight to an index, so the item order must match the switch in
      // Cmb_Caption_SelectionChanged: 0 Header, 1 Footer, 2 Legend, 3 None. Because _factory is
      // already set, changing the index here runs that handler and refreshes the enabled states.
      cmbCaption.SelectedIndex = (int) _factory.CaptionMode;

      btnUsingMetaData.IsChecked = _factory.UsingMedataData;
    }

    private void Cmb_Caption_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_factory == null) return;

      switch (cmbCaption.SelectedIndex)
      {
        case 0:
          _factory.CaptionMode = CaptionMode.Header;
          break;
        case 1:
          _factory.CaptionMode = CaptionMode.Footer;
          break;
        case 2:
          _factory.CaptionMode = CaptionMode.Legend;
          break;
        case 3:
          _factory.CaptionMode = CaptionMode.None;
          break;
      }

      // With mode None, both the metadata checkbox and the type list are disabled. Otherwise the
      // list is enabled only while the checkbox is checked.
      btnUsingMetaData.IsEnabled = (_factory.CaptionMode != CaptionMode.None);
      cbcMetadataType.IsEnabled = btnUsingMetaData.IsEnabled && btnUsingMetaData.IsChecked.GetValueOrDefault();
    }

    private void Cmb_Font_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_factory == null) return;

      var fam = cmbFont.SelectedItem as FontFamily;
      if (fam == null) return;

      // A family whose Source name matches the current one is not assigned again.
      if (fam.Source != _factory.CaptionFontFamily.Source)
      {
        _factory.CaptionFontFamily = fam;
      }
    }

    private void Cmb_Size_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_factory == null) return;

      var s = cmbFontSize.SelectedItem as ComboBoxItem;
      if (s == null) return;

      if (s.DataContext == null) return;

      var nsize = int.Parse(s.DataContext as string);
      // The factory is written only when the parsed size differs, so reselecting the current size
      // does nothing.
      if (nsize != _factory.CaptionHeight)
        _factory.CaptionHeight = nsize;
    }

    private void Btn_Bold_Click(object sender, RoutedEventArgs e)
    {
      var btn = sender as System.Windows.Controls.Primitives.ToggleButton;
      if (btn == null) return;

      _factory.Bold = btn.IsChecked.Value;
    }

    private void Btn_Italic_Click(object sender, RoutedEventArgs e)
    {
      var btn = sender as System.Windows.Controls.Primitives.ToggleButton;
      if (btn == null) return;

      _factory.Italic = btn.IsChecked.Value;
    }

    private void Btn_Underline_Click(object sender, RoutedEventArgs e)
    {
      var btn = sender as System.Windows.Controls.Primitives.ToggleButton;
      if (btn == null) return;

      _factory.UnderLine = btn.IsChecked.Value;
    }

    /// <summary>
    /// The three alignment toggles behave as one group because each click handler clears the other
    /// two buttons.
    /// </summary>
    private void Btn_AlignL_Click(object sender, RoutedEventArgs e)
    {
      _factory.Alignment = HorizontalAlignment.Left;
      btnAlignC.IsChecked = false;
      btnAlignR.IsChecked = false;
    }

    private void Btn_AlignC_Click(object sender, RoutedEventArgs e)
    {
      _factory.Alignment = HorizontalAlignment.Center;
      btnAlignL.IsChecked = false;
      btnAlignR.IsChecked = false;
    }

    private void Btn_AlignR_Click(object sender, RoutedEventArgs e)
    {
      _factory.Alignment = HorizontalAlignment.Right;
      btnAlignL.IsChecked = false;
      btnAlignC.IsChecked = false;
    }

    private void Btn_ColorCaption_Click(object sender, RoutedEventArgs e)
    {
      var cd = new System.Windows.Forms.ColorDialog();
      var dr = cd.ShowDialog();
      if (dr == System.Windows.Forms.DialogResult.OK)
      {
        // Copies the WinForms dialog colour into a WPF Color channel by channel, keeping alpha.
        var c = new Color {A = cd.Color.A, R = cd.Color.R, G = cd.Color.G, B = cd.Color.B};
        clbtnCaption.Background = new SolidColorBrush(c);
        _factory.CaptionColor = c;
      }
    }

    private void Btn_MetaData_Click(object sender, RoutedEventArgs e)
    {
      var btn = sender as CheckBox;
      if (btn != null)
        _factory.UsingMedataData = btn.IsChecked.Value;

      // The type list follows only the metadata flag here, whatever the caption mode is.
      cbcMetadataType.IsEnabled = _factory.UsingMedataData;
    }

    private void cbcMetadataType_CheckBoxChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
    {
      if (_factory == null) return;

      var nodes = cbcMetadataType.ItemsSource as ObservableCwcbNodeList;
      if (nodes == null) return;

      // The list is rebuilt from scratch from the selected nodes, sorted by Order rather than by
      // list position, and then the factory is told to refresh its caption text.
      _factory.MetaDataTypes.Clear();

      foreach (var node in nodes.Where(s => s.IsSelected).OrderBy(s => s.Order))
        _factory.MetaDataTypes.Add((MetaDataType) node.NodeData);

      _factory.UpdateCaptionWithMetaData();
    }
  }
}
