namespace Telranix.MediaExpert.Print
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Media;
  using Telranix.MediaExpert.Print.Controls;
  using ColorDialog = System.Windows.Forms.ColorDialog;
  using DialogResult = System.Windows.Forms.DialogResult;

  public partial class GridFormat : UserControl
  {
    /// <summary>
    /// Shared print layout that this panel reads from and writes to. It stays null until Install
    /// runs; the ValueChanged handlers check for that, but the click handlers do not.
    /// </summary>
    private AQPrinterFactory _factory;

    // ------------------------------------------------------------------------
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="GridFormat" /> class.
    /// </summary>
    public GridFormat ()
    {
      InitializeComponent ();
    }

    #endregion

    // ------------------------------------------------------------------------
    #region Factory Install methods

    /// <summary>
    /// Installs the specified factory.
    /// </summary>
    /// <param name="factory">The factory.</param>
    public void Install ( AQPrinterFactory factory )
    {
      // Must be assigned first: SetupRanges returns without doing anything while _factory is null,
      // and every ValueChanged handler ignores input until it is set.
      _factory = factory;

      // Event Handling
      _factory.MinMarginChanged += OnMinMarginChanged;
      _factory.MaxMarginChanged += OnMaxMarginChanged;
      _factory.MarginChanged += OnMarginChanged;

      _factory.ThumbnailSizeMaxChanged += OnThumbnailSizeMaxChanged;
      _factory.ThumbnailSizeChanged += OnThumbnailSizeChanged;
      _factory.ThumbnailSpaceMaxChanged += OnThumbnailSpaceMaxChanged;
      _factory.ThumbnailSpaceChanged += OnThumbnailSpaceChanged;

      _factory.BorderMaxChanged += OnBorderMaxChanged;
      _factory.BorderChanged += OnBorderChanged;
      _factory.BorderWidthChanged += OnBorderWidthChanged;
      _factory.BorderHeightChanged += OnBorderHeightChanged;

      _factory.ThumbnailSizeWidthChanged += OnThumbnailSizeWidthChanged;
      _factory.ThumbnailSizeHeightChanged += OnThumbnailSizeHeightChanged;

      _factory.UnitChanged += OnUnitChanged;

      // Ranges
      SetupRanges();

      // Values

      // Margin
      edtMarginTop.Value = _factory.MarginTop;
      edtMarginBottom.Value = _factory.MarginBottom;
      edtMarginLeft.Value = _factory.MarginLeft;
      edtMarginRight.Value = _factory.MarginRight;

      // Border
      edtBorderWidth.Value = _factory.BorderWidth;
      edtBorderHeight.Value = _factory.BorderHeight;

      // Thumbnail
      edtThumbnailWidth.Value = _factory.ThumbnailWidth;
      edtThumbnailHeight.Value = _factory.ThumbnailHeight;
      edtThumbnailSpaceX.Value = _factory.ThumbnailWidthSpace;
      edtThumbnailSpaceY.Value = _factory.ThumbnailHeightSpace;

      clbtnFrame.Background = new SolidColorBrush ( _factory.BorderFrameColor );

      btnBorderLink.IsChecked = _factory.LinkBorder;
      btnLinkThumbnailSize.IsChecked = _factory.LinkThumbnailSize;
      checkFitPicture.IsChecked = _factory.FitPicture;

      // unit
      if ( _factory.Unit == UnitMode.Inch )
      {
        SelectUnit ( _factory.Unit );
      }

      // Runs once, after every editor has been loaded, so the layout reflects the factory's
      // current state. It passes false, while the edit handlers below pass true.
      _factory.OnPhotoFormatChanged ( false );
    }

    private void OnUnitChanged ( object sender, RoutedPropertyChangedEventArgs<UnitMode> e )
    {
      SelectUnit ( e.NewValue );
    }

    private void SelectUnit ( UnitMode mode )
    {
      // Only the label text changes; editor values are not converted here. Any value in the new
      // unit comes through the factory's change events.
      string unit = "cm";
      if ( mode == UnitMode.Inch )
      {
        unit = "in.";
      }

      edtThumbnailWidth.Unit = unit;
      edtThumbnailSpaceX.Unit = unit;
      edtThumbnailHeight.Unit = unit;
      edtThumbnailSpaceY.Unit = unit;

      edtMarginTop.Unit = unit;
      edtMarginBottom.Unit = unit;
      edtMarginLeft.Unit = unit;
      edtMarginRight.Unit = unit;

      edtBorderWidth.Unit = unit;
      edtBorderHeight.Unit = unit;
    }

    private void OnThumbnailSizeHeightChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      edtThumbnailHeight.Value = _factory.ThumbnailHeight;
    }

    private void OnThumbnailSizeWidthChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      edtThumbnailWidth.Value = _factory.ThumbnailWidth;
    }

    /// <summary>
    /// Called when border height changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">
    /// The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance containing the
    /// event data.
    /// </param>
    private void OnBorderHeightChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      edtBorderHeight.Value = _factory.BorderHeight;
    }

    /// <summary>
    /// Called when border width changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">
    /// The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance containing the
    /// event data.
    /// </param>
    private void OnBorderWidthChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      edtBorderWidth.Value = _factory.BorderWidth;
    }

    /// <summary>
    /// Called when border changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">
    /// The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance containing the
    /// event data.
    /// </param>
    private void OnBorderChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      // One border event covers both axes, so both editors are re-read. The single-axis events
      // each update only their own editor.
      edtBorderHeight.Value = _factory.BorderHeight;
      edtBorderWidth.Value = _factory.BorderWidth;
    }

    /// <summary>
    /// Called when border maximum changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">
    /// The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance containing the
    /// event data.
    /// </param>
    private void OnBorderMaxChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      // Keeps each border editor's upper bound in line with the factory. A value already above the
      // new maximum is left to the editor to handle.
      edtBorderHeight.Maximum = _factory.MaxBorderHeight;
      edtBorderWidth.Maximum = _factory.MaxBorderWidth;
    }

    /// <summary>
    /// Called when thumbnail space changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">
    /// The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance containing the
    /// event data.
    /// </param>
    private void OnThumbnailSpaceChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      // Both spacing editors are re-read from the factory rather than taken from e, because one
      // event covers both axes.
      edtThumbnailSpaceY.Value = _factory.ThumbnailHeightSpace;
      edtThumbnailSpaceX.Value = _factory.ThumbnailWidthSpace;
    }

    /// <summary>
    /// Called when thumbnail space maximum changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">
    /// The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance containing the
    /// event data.
    /// </param>
    private void OnThumbnailSpaceMaxChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      edtThumbnailSpaceY.Maximum = _factory.MaxThumbnailHeightSpace;
      edtThumbnailSpaceX.Maximum = _factory.MaxThumbnailWidthSpace;
    }

    /// <summary>
    /// Called when thumbnail size changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">
    /// The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance containing the
    /// event data.
    /// </param>
    private void OnThumbnailSizeChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      // One size event covers both axes. The event argument carries a single double, so each
      // editor reads its own axis from the factory.
      edtThumbnailHeight.Value = _factory.ThumbnailHeight;
      edtThumbnailWidth.Value = _factory.ThumbnailWidth;
    }

    /// <summary>
    /// Called when thumbnail size maximum changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">
    /// The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance containing the
    /// event data.
    /// </param>
    private void OnThumbnailSizeMaxChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      edtThumbnailHeight.Maximum = _factory.MaxThumbnailHeight;
      edtThumbnailWidth.Maximum = _factory.MaxThumbnailWidth;
    }

    /// <summary>
    /// Called when margin changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">
    /// The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance containing the
    /// event data.
    /// </param>
    private void OnMarginChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      // All four margins are refreshed from one event, since the event argument holds only a
      // single value.
      edtMarginTop.Value = _factory.MarginTop;
      edtMarginBottom.Value = _factory.MarginBottom;
      edtMarginLeft.Value = _factory.MarginLeft;
      edtMarginRight.Value = _factory.MarginRight;
    }

    /// <summary>
    /// Called when margin maximum changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">
    /// The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance containing the
    /// event data.
    /// </param>
    private void OnMaxMarginChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      // The same bounds that SetupRanges applies at install, re-applied whenever the factory
      // reports a change.
      edtMarginTop.Maximum = _factory.MaxMarginTop;
      edtMarginBottom.Maximum = _factory.MaxMarginBottom;
      edtMarginLeft.Maximum = _factory.MaxMarginLeft;
      edtMarginRight.Maximum = _factory.MaxMarginRight;
    }

    /// <summary>
    /// Called when margin minimum changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">
    /// The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance containing the
    /// event data.
    /// </param>
    private void OnMinMarginChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      // The only place margin minimums are assigned.
      edtMarginTop.Minimum = _factory.MinMarginTop;
      edtMarginBottom.Minimum = _factory.MinMarginBottom;
      edtMarginLeft.Minimum = _factory.MinMarginLeft;
      edtMarginRight.Minimum = _factory.MinMarginRight;
    }

    /// <summary>
    /// Setups the ranges.
    /// </summary>
    public void SetupRanges ()
    {
      // Returns silently before Install, so calling it early is harmless and does nothing.
      if ( _factory == null )
      {
        return;
      }

      edtMarginLeft.Maximum = _factory.MaxMarginLeft;
      edtMarginRight.Maximum = _factory.MaxMarginRight;
      edtMarginTop.Maximum = _factory.MaxMarginTop;
      edtMarginBottom.Maximum = _factory.MaxMarginBottom;
      edtThumbnailWidth.Maximum = _factory.MaxThumbnailWidth;
      edtThumbnailHeight.Maximum = _factory.MaxThumbnailHeight;
      edtThumbnailSpaceX.Maximum = _factory.MaxThumbnailWidthSpace;
      edtThumbnailSpaceY.Maximum = _factory.MaxThumbnailHeightSpace;
      edtBorderWidth.Maximum = _factory.MaxBorderWidth;
      edtBorderHeight.Maximum = _factory.MaxBorderHeight;
    }

    #endregion

    // ------------------------------------------------------------------------
    #region Event Handling
    //-------------------------------------------------------------------------

    /// <summary>
    /// Called when button frame color click.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs">RoutedEventArgs</see> instance containing the event data.</param>
    private void Btn_FrameColor_Click ( object sender, RoutedEventArgs e )
    {
      // The dialog is modal and is disposed when the block exits, whatever the result.
      using ( var colorChooser = new ColorDialog () )
      {
        DialogResult res = colorChooser.ShowDialog ();

        if ( res == DialogResult.OK )
        {
          // The Windows Forms dialog returns a System.Drawing.Color, so its channels are copied
          // one by one into the WPF colour type. Alpha is copied along with them.
          var color = System.Windows.Media.Color.FromArgb ( colorChooser.Color.A,
                                                            colorChooser.Color.R,
                                                            colorChooser.Color.G,
                                                            colorChooser.Color.B );

          // The preview swatch and the factory are updated together. A cancelled dialog leaves
          // both unchanged.
          clbtnFrame.Background = new SolidColorBrush ( color );
          _factory.BorderFrameColor = color;
        }
      }
    }

    /// <summary>
    /// Called when the top margin value changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance
    /// containing the event data.</param>
    private void Edt_MarginTop_ValueChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      if ( _factory == null )
      {
        return;
      }

      // Exact double comparison: only a value identical to the one already stored is skipped. When
      // a factory event writes the stored value back into this editor, any repeat of this handler
      // ends here, so the layout is not rebuilt a second time.
      if ( _factory.MarginTop == e.NewValue )
      {
        return;
      }

      // Stores the new value before the layout is recomputed, so OnPhotoFormatChanged sees it. The
      // same order holds in the other handlers below.
      _factory.MarginTop = e.NewValue;
      _factory.OnPhotoFormatChanged ( true );
    }

    /// <summary>
    /// Called when the bottom margin value changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance
    /// containing the event data.</param>
    private void Edt_MarginBottom_ValueChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      if ( _factory == null )
      {
        return;
      }

      if ( _factory.MarginBottom == e.NewValue )
      {
        return;
      }

      _factory.MarginBottom = e.NewValue;
      _factory.OnPhotoFormatChanged ( true );
    }

    /// <summary>
    /// Called when the left margin value changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance
    /// containing the event data.</param>
    private void Edt_MarginLeft_ValueChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      if ( _factory == null )
      {
        return;
      }

      if ( _factory.MarginLeft == e.NewValue )
      {
        return;
      }

      _factory.MarginLeft = e.NewValue;
      _factory.OnPhotoFormatChanged ( true );
    }

    /// <summary>
    /// Called when the right margin value changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance
    /// containing the event data.</param>
    private void Edt_MarginRight_ValueChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      if ( _factory == null )
      {
        return;
      }

      if ( _factory.MarginRight == e.NewValue )
      {
        return;
      }

      _factory.MarginRight = e.NewValue;
      _factory.OnPhotoFormatChanged ( true );
    }

    /// <summary>
    /// Called when the horizontal thumbnail space value changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance
    /// containing the event data.</param>
    private void Edt_ThumbnailSpaceX_ValueChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      if ( _factory == null )
      {
        return;
      }

      if ( _factory.ThumbnailWidthSpace == e.NewValue )
      {
        return;
      }

      _factory.ThumbnailWidthSpace = e.NewValue;
      _factory.OnPhotoFormatChanged ( true );
    }

    /// <summary>
    /// Called when the vertical thumbnail space value changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance
    /// containing the event data.</param>
    private void Edt_ThumbnailSpaceY_ValueChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      if ( _factory == null )
      {
        return;
      }

      if ( _factory.ThumbnailHeightSpace == e.NewValue )
      {
        return;
      }

      _factory.ThumbnailHeightSpace = e.NewValue;
      _factory.OnPhotoFormatChanged ( true );
    }

    /// <summary>
    /// Called when the border width value changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance
    /// containing the event data.</param>
    private void Edt_BorderWidth_ValueChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      if ( _factory == null )
      {
        return;
      }

      if ( _factory.BorderWidth == e.NewValue )
      {
        return;
      }

      _factory.BorderWidth = e.NewValue;
      _factory.OnPhotoFormatChanged ( true );
    }

    /// <summary>
    /// Called when the border height value changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance
    /// containing the event data.</param>
    private void Edt_BorderHeight_ValueChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      if ( _factory == null )
      {
        return;
      }

      if ( _factory.BorderHeight == e.NewValue )
      {
        return;
      }

      _factory.BorderHeight = e.NewValue;
      _factory.OnPhotoFormatChanged ( true );
    }


    /// <summary>
    /// Called when the thumbnail width value changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance
    /// containing the event data.</param>
    private void Edt_ThumbnailWidth_ValueChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      if ( _factory == null )
      {
        return;
      }

      // Unlike the margin, spacing and border handlers, this one refreshes the layout even when
      // the value already matches the factory's.
      if ( e.NewValue != _factory.ThumbnailWidth )
      {
        _factory.ThumbnailWidth = e.NewValue;
      }

      _factory.OnPhotoFormatChanged ( true );

      // The sender has to be a ValueEditorP to be checked for how the change was made; any other
      // sender stops after the layout refresh.
      ValueEditorP vEdit = sender as ValueEditorP;
      if ( vEdit == null )
      {
        return;
      }

      // ImageLayout is only touched when the change came from the editor's own input. Values
      // pushed in from factory events, such as OnThumbnailSizeWidthChanged, return here and leave
      // ImageLayout as it is.
      if ( !vEdit.IsValueChangedByGui )
      {
        return;
      }

      // Both branches assign the same value.
      if ( _factory.Unit == UnitMode.Inch )
      {
        _factory.ImageLayout = 6; //inch
      }
      else
      {
        _factory.ImageLayout = 6; // cm
      }
    }

    /// <summary>
    /// Called when the thumbnail height value changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{T}">RoutedPropertyChangedEventArgs</see> instance
    /// containing the event data.</param>
    private void Edt_ThumbnailHeight_ValueChanged ( object sender, RoutedPropertyChangedEventArgs<double> e )
    {
      if ( _factory == null )
      {
        return;
      }

      // The layout is refreshed even when the value already matches, as in the width handler.
      if ( e.NewValue != _factory.ThumbnailHeight )
      {
        _factory.ThumbnailHeight = e.NewValue;
      }

      _factory.OnPhotoFormatChanged ( true );
      ValueEditorP vEdit = sender as ValueEditorP;
      if ( vEdit == null )
      {
        return;
      }

      // Only edits made through the editor itself reach the ImageLayout assignment below; values
      // pushed in from factory events stop here.
      if ( !vEdit.IsValueChangedByGui )
      {
        return;
      }

      if ( _factory.Unit == UnitMode.Inch )
      {
        _factory.ImageLayout = 6; //inch
      }
      else
      {
        _factory.ImageLayout = 6;//cm
      }
    }

    /// <summary>
    /// Called when button border link click.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs">RoutedEventArgs</see> instance containing the event data.</param>
    private void Btn_BorderLink_Click ( object sender, RoutedEventArgs e )
    {
      // IsChecked is a nullable bool. This works because a ToggleButton that is not three-state
      // only toggles between true and false; in the third state, Value would throw. Assumes
      // Install has already set _factory.
      _factory.LinkBorder = btnBorderLink.IsChecked.Value;
    }

    /// <summary>
    /// Called when button link thumbnail size click.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs">RoutedEventArgs</see> instance containing the event data.</param>
    private void Btn_LinkThumbnailSize_Click ( object sender, RoutedEventArgs e )
    {
      // Same nullable rule as the border link: the button must not be three-state, and Install
      // must have run.
      _factory.LinkThumbnailSize = btnLinkThumbnailSize.IsChecked.Value;
    }

    /// <summary>
    /// Called when check fit picture click.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs">RoutedEventArgs</see> instance containing the event data.</param>
    private void checkFitPicture_Click ( object sender, RoutedEventArgs e )
    {
      // Same nullable rule: the check box must not be three-state, or Value throws on the
      // indeterminate state.
      bool fit = checkFitPicture.IsChecked.Value;
      _factory.FitPicture = fit;
    }

    #endregion
  }
}
