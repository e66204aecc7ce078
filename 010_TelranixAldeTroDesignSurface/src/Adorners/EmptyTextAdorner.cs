/*
 * Draws a centred prompt and a dashed outline over each rich text element under the view model's
 * active insertion point whose text box reports its info as visible. The constructor weakly
 * subscribes to the view model's AllElements change and runs Update. Update compares the current
 * RichTextElement descendants with the watched list, subscribes to six properties of new elements
 * and unsubscribes from elements that are gone. ReceiveWeakEvent sends view model changes back to
 * Update and sends element property changes straight to a redraw, so OnRender reads the watched
 * list as Update last left it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telranix.Controls;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Views;
using System.ComponentModel;
using Telranix.DesignSurface;

namespace Telranix.AldeTro.DesignSurface.Adorners
{
    public class EmptyTextAdorner : Adorner, IWeakEventListener
    {
        private PrintView _view;
        private PrintViewModel _viewModel;
        /// <summary>
        /// Elements currently watched. Update keeps it equal to the RichTextElement descendants of
        /// the active insertion point, and OnRender draws only these.
        /// </summary>
        private List<RichTextElement> _selection = new List<RichTextElement>();

        public EmptyTextAdorner(PrintView view, UIElement adornedElement)
            : base(adornedElement)
        {
            // Hit testing is off, so clicks and double-clicks reach the elements beneath the
            // adorner rather than the adorner itself.
            this.IsHitTestVisible = false;
            _view = view;
            _viewModel = _view.ViewModel;
            // Only the view model's AllElements change triggers a resync. Element-level changes
            // are subscribed per element in Update.
            PropertyChangedEventManager.AddListener(_viewModel, this, "AllElements");
            Update();
        }

        private void Update()
        {
            // With no active insertion point, the watched list and its subscriptions stay as they
            // were and nothing is redrawn.
            if (_viewModel.ActiveSceneInsertionPoint == null)
                return;
            List<RichTextElement> affectedSelection = _viewModel.ActiveSceneInsertionPoint.GetDescendants().OfType<RichTextElement>().ToList();
            bool hasChanged = false;
            // Walks backwards so RemoveAt(i) does not shift the indices still to be visited.
            for (int i = _selection.Count - 1; i >= 0; i--)
                if (!affectedSelection.Contains(_selection[i]))
                {
                    PropertyChangedEventManager.RemoveListener(_selection[i], this, "Xaml");
                    PropertyChangedEventManager.RemoveListener(_selection[i], this, "IsEditing");
                    PropertyChangedEventManager.RemoveListener(_selection[i], this, "Width");
                    PropertyChangedEventManager.RemoveListener(_selection[i], this, "Height");
                    PropertyChangedEventManager.RemoveListener(_selection[i], this, "RenderTransform");
                    PropertyChangedEventManager.RemoveListener(_selection[i], this, "RenderTransformOrigin");
                    _selection.RemoveAt(i);
                    hasChanged = true;
                }
            foreach (RichTextElement element in affectedSelection)
                if (!_selection.Contains(element))
                {
                    // Each new element is watched for the six properties that change its text,
                    // editing state, size or transform, since any of these alters what OnRender
                    // draws.
                    PropertyChangedEventManager.AddListener(element, this, "Xaml");
                    PropertyChangedEventManager.AddListener(element, this, "IsEditing");
                    PropertyChangedEventManager.AddListener(element, this, "Width");
                    PropertyChangedEventManager.AddListener(element, this, "Height");
                    PropertyChangedEventManager.AddListener(element, this, "RenderTransform");
                    PropertyChangedEventManager.AddListener(element, this, "RenderTransformOrigin");
                    _selection.Add(element);
                    hasChanged = true;
                }
            // A redraw is requested only when the watched set actually changed.
            if (hasChanged)
                InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The pen width is the inverse of the artboard zoom: 0.5 at Zoom 2 and 2 at Zoom 0.5.
            // Dash and gap lengths are multiples of that width.
            double zoom = 1 / _view.Artboard.Zoom;
            Pen pen = new Pen(Brushes.Black, zoom);
            pen.DashStyle = new DashStyle(new double[] { 2 }, 0);
            foreach (RichTextElement element in _selection)
            {
                if ((element.RichTextBox as RichTextBoxEx).IsInfoVisible)
                {
                    Rect bounds = element.GetBounds();
                    // Pushing the element's effective transform lets bounds, text and outline be
                    // drawn in the element's local frame, where the bounds start at (0,0).
                    dc.PushTransform(new MatrixTransform(element.GetEffectiveRenderTransform()));
                    FormattedText text = new FormattedText(StringTable.DoubleClickToAddText, CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11.0, Brushes.Black);
                    // Setting these limits can throw for bounds the text cannot accept, such as
                    // zero size. The exception is swallowed and the text is drawn without the
                    // remaining limits.
                    try
                    {
                        text.MaxTextWidth = bounds.Width;
                        text.MaxTextHeight = bounds.Height;
                        text.TextAlignment = TextAlignment.Center;
                    }
                    catch (Exception) { }
                    // Vertically centred. For example, bounds 40 high and text 15 high put the
                    // text at y = 12.5. Horizontal centring comes from TextAlignment with
                    // MaxTextWidth.
                    dc.DrawText(text, new Point(0, (bounds.Height - text.Height) * 0.5));
                    dc.DrawRectangle(null, pen, bounds);
                    dc.Pop();
                }
            }
        }

        #region IWeakEventListener Members

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // A change on the view model means elements may have come or gone, so it resyncs. A
            // change on a watched element only needs a redraw. Returning true reports the event as
            // handled to the weak event manager.
            if (sender == _viewModel)
                Update();
            else
                this.InvalidateVisual();
            return true;
        }

        #endregion
    }
}
