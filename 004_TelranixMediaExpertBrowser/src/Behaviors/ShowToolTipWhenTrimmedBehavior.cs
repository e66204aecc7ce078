using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace Telranix.MediaExpert.Browser.Behaviors
{
  /// <summary>
  /// Enables the TextBlock's tooltip only while TextTrimming actually cuts off its text, and
  /// exposes that state as IsTextTrimmed.
  /// </summary>
  public class ShowToolTipWhenTrimmedBehavior : Behavior<TextBlock>
  {
    public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(string), typeof(ShowToolTipWhenTrimmedBehavior), new FrameworkPropertyMetadata(string.Empty));


    private static readonly DependencyPropertyKey IsTextTrimedKey = DependencyProperty.RegisterAttachedReadOnly("IsTextTrimmed", typeof(bool), typeof(ShowToolTipWhenTrimmedBehavior),
                    new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty IsTrimedProperty = IsTextTrimedKey.DependencyProperty;
    private bool _clearBindingOnDetach;
    private bool _toolTipEnabledOnAttach;

    static bool CalculateIsTextTrimmed(TextBlock tb)
    {
      // Check if the control has been arranged.
      // If this is not the case, then just return the current IsTextTrimmed value.
      if (!tb.IsArrangeValid)
        return GetIsTextTrimmed(tb);

      // Empty text can't be trimmed, and returning here also skips measuring.
      if (tb.Text == string.Empty)
        return false;

      // Get the typeface information out of the TextBlock.
      Typeface typeface = new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch);
      
      // Create a FormattedText to represent the text that is stored within the TextBlock.
      var formattedText = new FormattedText(
          tb.Text,
          System.Threading.Thread.CurrentThread.CurrentCulture,
          tb.FlowDirection,
          typeface,
          tb.FontSize,
          tb.Foreground
          );

      // Without wrapping, only width can overflow: text measuring 180 wide in a 150-wide block
      // counts as trimmed. With wrapping, the text is laid out at the block's width and counts as
      // trimmed when it runs taller than the block.
      if(tb.TextWrapping == TextWrapping.NoWrap)
      {
        // here we check if the text is wider than the TextBlock
        return formattedText.Width > tb.ActualWidth;
      }
      else
      {
        // set to the TextBlock's maximum width. 
        formattedText.MaxTextWidth = tb.ActualWidth;
        return formattedText.Height > tb.ActualHeight;
      }
    }

    public static bool GetIsTextTrimmed(TextBlock tb)
    {
      return (bool)tb.GetValue(IsTrimedProperty);
    }

    public static string GetToolTip(TextBlock tb)
    {
      return (string)tb.GetValue(ToolTipProperty);
    }

    protected override void OnAttached()
    {
      base.OnAttached();

      AssociatedObject.SizeChanged += OnTextBlockSizeChanged;

      if (string.IsNullOrEmpty(ToolTip))
      {
          // There is no ToolTip property set on this, so bind it to the
          // value of the Text property.

          // The reason this is necessary is that without setting the ToolTip explicitly
          // (either directly or through a binding), the tooltip that shows up is actually
          // an automatically created one that contains the exact value of the Text 
          // property. This means that a change of the Text property will *NOT* trigger the
          // ToolTip to refresh, and it will continue to show the old value in the tooltip.
          Binding tiptextBinding = new Binding()
                                       {
                                           Source = AssociatedObject,
                                           Path = new PropertyPath("Text")
                                       };
          AssociatedObject.SetBinding(FrameworkElement.ToolTipProperty, tiptextBinding);
          _clearBindingOnDetach = true;
      }

      // Read after the binding above, and restored whenever TextTrimming is None, so the behavior
      // hands back the enabled state it found.
      _toolTipEnabledOnAttach = ToolTipService.GetIsEnabled(AssociatedObject);
      // Computes the initial state at once. The handler never reads its event args, so null is
      // acceptable here.
      OnTextBlockSizeChanged(AssociatedObject, null);
    }

    protected override void OnDetaching()
    {
      if (_clearBindingOnDetach)
      {
        // Only the binding created in OnAttached is removed; a tooltip set by the user is left
        // alone.
        BindingOperations.ClearBinding(AssociatedObject, FrameworkElement.ToolTipProperty);
      }
      AssociatedObject.SizeChanged -= OnTextBlockSizeChanged;
      base.OnDetaching();
    }

    public void OnTextBlockSizeChanged(object sender, SizeChangedEventArgs e)
    {
      TextBlock tb = sender as TextBlock;

      if (tb == null) return;

      // If TextBlock TextTrimming is off - then don't attempt to show
      // a tooltip, even if the text can't fit.
      if (tb.TextTrimming == TextTrimming.None)
      {
        SetIsTextTrimmed(tb, false);
        ToolTipService.SetIsEnabled(tb, _toolTipEnabledOnAttach);
        return;
      }

      // Check if the text will fit.
      bool isTextTrimmed = CalculateIsTextTrimmed(tb);
      SetIsTextTrimmed(tb, isTextTrimmed);
      // Overrides any earlier IsEnabled setting while trimming is on, so untrimmed text shows no
      // tooltip.
      ToolTipService.SetIsEnabled(tb, isTextTrimmed);
    }



    private static void SetIsTextTrimmed(DependencyObject target, bool value)
    {
      target.SetValue(IsTextTrimedKey, value);
    }

    private static void SetToolTip(DependencyObject target, string value)
    {
      target.SetValue(ToolTipProperty, value);
    }

    public string ToolTip
    {
      get { return (string)GetValue(ToolTipProperty); }
      set { SetToolTip(this, value); }
    }

    public bool IsTextTrimmed
    {
      get { return GetIsTextTrimmed(AssociatedObject); }
    }
  }
}
