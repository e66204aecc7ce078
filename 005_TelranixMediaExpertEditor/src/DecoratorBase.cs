/*
 * Base class for effects that a decorator applies to a decorated element: it receives a rasterized
 * input, renders an effect result, and exposes an Output element that shows either the subclass's
 * InternalOutput directly or that output wrapped in a blend layer. Property and collection change
 * notifications mark the decorator dirty, and a render pass then runs PrepareForRender,
 * RenderAsync and UnPrepareForRender in that order, which clears the dirty state only if nothing
 * changed meanwhile. SetInput, the Mask, TransitionLevel and visibility changes all go through
 * CreateRemoveBlend, which decides whether a blend is needed and which kind. DecoratorBlend is
 * used for normal display and MaskBlend while the mask is being edited; both feed brushes built
 * from the input, output and mask into a pixel effect.
 */
using Telranix.MediaExpert.Editor.Helpers;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Controls;
using System.Windows.Shapes;
using Telranix.MediaExpert.Editor.Effects;
namespace Telranix.MediaExpert.Editor
{
	public abstract class DecoratorBase : DocumentItem
	{
		/// <summary>
		/// Current blend layer, or null when the internal output is shown directly; created,
		/// swapped and disposed only by CreateRemoveBlend.
		/// </summary>
		private DecoratorBase.Blend _blend;

		/// <summary>
		/// Last effect bitmap kept from a render pass; RenderAsync replays it when the decorator is
		/// clean instead of running OnRenderAsync again.
		/// </summary>
		private BitmapCached _renderedResult;

		private System.Windows.FrameworkElement _output;

		/// <summary>
		/// Element produced by the subclass; it becomes Output itself when there is no blend,
		/// otherwise it is handed to the blend.
		/// </summary>
		private System.Windows.FrameworkElement _internalOutput;

		/// <summary>
		/// One VirtualImage is reused while input is present; SetInput only swaps its bitmap, so
		/// the instance changes only between null and non-null.
		/// </summary>
		private VirtualImage _input;

		private ElementBase _decoratedElement;

		private System.Windows.Thickness _padding;

		private double _transitionLevel;

		private bool _isDelayed;

		private bool _isContentReady;

		/// <summary>
		/// Dirty state: 0 clean, 1 changed since the last render, 2 a render pass is in progress.
		/// Any change sets it back to 1, so a change during a pass keeps it from being cleared.
		/// </summary>
		private byte _isDirty;

		/// <summary>
		/// Captured by PrepareForRender: true when this pass must run OnRenderAsync rather than
		/// replay the cached result.
		/// </summary>
		private bool _isRender;

		internal bool IsPreparedForRender;

		private bool _isEditingMask;

		private bool _isMaskInverted;

		private Mask _mask;

		public static readonly System.Windows.DependencyProperty IsEffectDirtyProperty = System.Windows.DependencyProperty.Register("IsEffectDirty", typeof(bool), typeof(DecoratorBase), new System.Windows.UIPropertyMetadata());

		public static readonly System.Windows.DependencyProperty MaskProperty = System.Windows.DependencyProperty.Register("Mask", typeof(Mask), typeof(DecoratorBase), new System.Windows.UIPropertyMetadata(new System.Windows.PropertyChangedCallback(DecoratorBase.HandleMaskChanged)));

		public static readonly System.Windows.DependencyProperty PaddingProperty = System.Windows.DependencyProperty.Register("Padding", typeof(System.Windows.Thickness), typeof(DecoratorBase), new System.Windows.UIPropertyMetadata(new System.Windows.PropertyChangedCallback(DecoratorBase.HandlePaddingChanged)));

		public static readonly System.Windows.DependencyProperty IsMaskInvertedProperty = System.Windows.DependencyProperty.Register("IsMaskInverted", typeof(bool), typeof(DecoratorBase), new System.Windows.UIPropertyMetadata(new System.Windows.PropertyChangedCallback(DecoratorBase.HandleIsMaskInvertedChanged)));

		/// <summary>
		/// Default 1.0 means a fully applied effect; any value below 1.0 makes CreateRemoveBlend
		/// add a blend layer.
		/// </summary>
		public static readonly System.Windows.DependencyProperty TransitionLevelProperty = System.Windows.DependencyProperty.Register("TransitionLevel", typeof(double), typeof(DecoratorBase), new System.Windows.UIPropertyMetadata(1.0, new System.Windows.PropertyChangedCallback(DecoratorBase.HandleTransitionLevelChanged)));

		internal System.Action IsContentReadyChanged;

		internal System.Action OutputChanged;

		public ElementBase DecoratedElement
		{
			get
			{
				return this._decoratedElement;
			}
			internal set
			{
				if (this._decoratedElement == value)
				{
					return;
				}
				// Only this decorator's field is compared, but every nested decorator of a group
				// is given the same element so the whole subtree points at one target.
				this.SetDecoratedElement(value);
				this.ForEachChildDecorator(delegate(DecoratorBase d)
				{
					d.SetDecoratedElement(value);
				});
			}
		}

		/// <summary>
		/// Hidden from designer serialization, so Clone's XAML round trip does not carry it over.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsDelayed
		{
			get
			{
				return this._isDelayed;
			}
			set
			{
				if (this._isDelayed == value)
				{
					return;
				}
				this._isDelayed = value;
				// Only the switch back to not delayed asks the element to render again; becoming
				// delayed changes nothing else.
				if (!value && this._decoratedElement != null)
				{
					this._decoratedElement.InvalidateRender();
				}
			}
		}

		protected internal System.Windows.FrameworkElement Input
		{
			get
			{
				return this._input;
			}
		}

		/// <summary>
		/// Setter for subclasses: with a blend present, the new element goes into the blend and
		/// Output stays the blend; otherwise Output follows it and OutputChanged fires.
		/// </summary>
		protected System.Windows.FrameworkElement InternalOutput
		{
			get
			{
				return this._internalOutput;
			}
			set
			{
				if (this._internalOutput == value)
				{
					return;
				}
				this._internalOutput = value;
				if (this._blend != null)
				{
					this._blend.InternalOutput = value;
					return;
				}
				this.Output = value;
			}
		}

		internal bool IsContentReady
		{
			get
			{
				return this._isContentReady;
			}
			private set
			{
				if (this._isContentReady == value)
				{
					return;
				}
				this._isContentReady = value;
				// When content becomes ready the decorated element recomputes mask size and
				// padding before listeners are told.
				if (value && this._decoratedElement != null)
				{
					this._decoratedElement.UpdateMaskSizeAndPadding();
				}
				if (this.IsContentReadyChanged != null)
				{
					this.IsContentReadyChanged();
				}
			}
		}

		internal bool IsDirty
		{
			get
			{
				return this._isDirty != 0;
			}
		}

		internal bool IsEditingMask
		{
			get
			{
				return this._isEditingMask;
			}
			set
			{
				if (this._isEditingMask == value)
				{
					return;
				}
				this._isEditingMask = value;
				if (this._decoratedElement != null && this._decoratedElement.ActiveDecorator == this)
				{
					this._decoratedElement.HandleIsEditingMaskChanged();
				}
				// No blend means there is nothing to swap; otherwise the current blend is released
				// and CreateRemoveBlend builds the kind matching the new mode, MaskBlend while
				// editing, DecoratorBlend otherwise.
				if (this._blend == null)
				{
					return;
				}
				this._blend.Dispose();
				this.CreateRemoveBlend();
			}
		}

		public bool IsEffectDirty
		{
			get
			{
				return (bool)base.GetValue(DecoratorBase.IsEffectDirtyProperty);
			}
			private set
			{
				base.SetValue(DecoratorBase.IsEffectDirtyProperty, value);
			}
		}

		protected internal virtual bool IsLongProcessing
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The getter reads the field that HandleIsMaskInvertedChanged keeps in sync, while the
		/// setter goes through SetValue so the callback runs; Mask and TransitionLevel follow the
		/// same pattern.
		/// </summary>
		public bool IsMaskInverted
		{
			get
			{
				return this._isMaskInverted;
			}
			set
			{
				base.SetValue(DecoratorBase.IsMaskInvertedProperty, value);
			}
		}

		public bool IsTextEffect { get; set; }

		public Mask Mask
		{
			get
			{
				return this._mask;
			}
			set
			{
				base.SetValue(DecoratorBase.MaskProperty, value);
			}
		}

		internal System.Windows.FrameworkElement Output
		{
			get
			{
				return this._output;
			}
			private set
			{
				if (this._output == value)
				{
					return;
				}
				this._output = value;
				if (this.OutputChanged != null)
				{
					this.OutputChanged();
				}
			}
		}

		public System.Windows.Thickness Padding
		{
			get
			{
				return this._padding;
			}
			protected set
			{
				// Each side is rounded to a whole number before storing; Math.Round rounds halves
				// to even, so 2.5 becomes 2 and 3.5 becomes 4.
				value.Bottom = Math.Round(value.Bottom);
				value.Left = Math.Round(value.Left);
				value.Right = Math.Round(value.Right);
				value.Top = Math.Round(value.Top);
				base.SetValue(DecoratorBase.PaddingProperty, value);
			}
		}

		/// <summary>
		/// Setting a different bitmap re-evaluates IsContentReady; RenderAsync writes the field
		/// directly, and UnPrepareForRender performs the re-evaluation afterwards.
		/// </summary>
		protected BitmapCached RenderedResult
		{
			get
			{
				return this._renderedResult;
			}
			private set
			{
				if (this._renderedResult == value)
				{
					return;
				}
				this._renderedResult = value;
				this.UpdateIsContentReady();
			}
		}

		public double TransitionLevel
		{
			get
			{
				return this._transitionLevel;
			}
			set
			{
				base.SetValue(DecoratorBase.TransitionLevelProperty, value);
			}
		}

		protected DecoratorBase()
		{
			// Registering a default value raises no change callback, so the default 1.0 is copied
			// into the field here.
			this._transitionLevel = (double)base.GetValue(DecoratorBase.TransitionLevelProperty);
		}

		internal void CaptureRasterize()
		{
			if (this._decoratedElement != null)
			{
				this._decoratedElement.CaptureRasterize();
			}
		}

		/// <summary>
		/// Copies through a XAML round trip: only what XamlWriter writes, meaning public properties
		/// and dependency properties, reaches the copy, so render state, input and outputs start
		/// empty. Serialization and parsing both run inside one NameService scope.
		/// </summary>
		public DecoratorBase Clone()
		{
			string xaml;
			DecoratorBase clone;
			using (new NameService())
			{
				xaml = XamlWriter.Save(this);
				clone = (DecoratorBase)XamlReader.Parse(xaml);
			}
			return clone;
		}

		/// <summary>
		/// A blend is needed only when there is input and at least one of these holds: a mask is
		/// set, TransitionLevel is below 1, or the decorator is hidden. Example: with input
		/// present, TransitionLevel 0.5 creates a DecoratorBlend; returning to 1.0 with no mask
		/// while visible disposes it and Output reverts to InternalOutput. The method returns the
		/// blend now in use, or null.
		/// </summary>
		private DecoratorBase.Blend CreateRemoveBlend()
		{
			bool needDecorationBlend = this._input != null && (this.Mask != null || this.TransitionLevel < 1.0 || !this.IsVisibleInternal);
			if (!needDecorationBlend && this._blend != null)
			{
				this._blend.Dispose();
				this._blend = null;
				this.Output = this._internalOutput;
			}
			else
			{
				if (needDecorationBlend)
				{
					if (this._blend != null)
					{
						// An existing blend is kept when its kind already matches the editing
						// mode; only a mismatch rebuilds it.
						if ((this._isEditingMask && this._blend is DecoratorBase.MaskBlend) || (!this._isEditingMask && this._blend is DecoratorBase.DecoratorBlend))
						{
							return this._blend;
						}
						this._blend.Dispose();
					}
					// Output is cleared before the new blend takes InternalOutput, so
					// OutputChanged subscribers see null first and then the blend. Every setting
					// is copied from the fields so the new blend matches current state.
					this.Output = null;
					this._blend = ((!this._isEditingMask) ? (DecoratorBase.Blend)new DecoratorBase.DecoratorBlend() : new DecoratorBase.MaskBlend());
					this._blend.Input = this._input;
					this._blend.InternalOutput = this._internalOutput;
					this._blend.IsMaskInverted = this._isMaskInverted;
					this._blend.IsEffectVisible = this.IsVisibleInternal;
					this._blend.Mask = this._mask;
					this._blend.TransitionLevel = this._transitionLevel;
					this.UpdatePadding();
					this.Output = this._blend;
				}
			}
			return this._blend;
		}

		/// <summary>
		/// Follows the first child of each group downward and returns the first non-group
		/// decorator, or a group with no children; a null argument returns null.
		/// </summary>
		internal static DecoratorBase FindFirstDecorator(DecoratorBase decoratorBase)
		{
			while (decoratorBase != null)
			{
				DecoratorGroup decoratorGroup = decoratorBase as DecoratorGroup;
				if (decoratorGroup == null)
				{
					return decoratorBase;
				}
				DecoratorCollection children = decoratorGroup.Children;
				if (children == null || children.Count == 0)
				{
					return decoratorBase;
				}
				decoratorBase = children[0];
			}
			return null;
		}

		/// <summary>
		/// Visits every descendant but not this decorator itself; a non-group returns at once. Each
		/// group's children are visited in reverse index order, and nested groups are stacked to be
		/// expanded later. Example: children [A, B] where B holds [C, D] are visited as B, A, D, C.
		/// </summary>
		public void ForEachChildDecorator(System.Action<DecoratorBase> action)
		{
			if (action == null)
			{
				throw new System.ArgumentNullException("action");
			}
			DecoratorGroup decoratorGroup = this as DecoratorGroup;
			if (decoratorGroup == null)
			{
				return;
			}
			Stack<DecoratorGroup> stack = new Stack<DecoratorGroup>();
			stack.Push(decoratorGroup);
			do
			{
				decoratorGroup = stack.Pop();
				DecoratorCollection children = decoratorGroup.Children;
				if (children != null)
				{
					for (int i = children.Count - 1; i > -1; i--)
					{
						DecoratorBase decoratorBase = children[i];
						action(decoratorBase);
						DecoratorGroup decoratorGroup2 = decoratorBase as DecoratorGroup;
						if (decoratorGroup2 != null)
						{
							stack.Push(decoratorGroup2);
						}
					}
				}
			}
			while (stack.Count != 0);
		}

		/// <summary>
		/// Same reverse-order walk, but the callback steers it: Stop ends the whole walk at once,
		/// SkipThisBranch visits the group but not its children, and any other result descends.
		/// Empty child collections are never pushed.
		/// </summary>
		public void ForEachChildDecorator(System.Func<DecoratorBase, TreeNavigationResult> action)
		{
			if (action == null)
			{
				throw new System.ArgumentNullException("action");
			}
			DecoratorGroup decoratorGroup = this as DecoratorGroup;
			if (decoratorGroup == null)
			{
				return;
			}
			DecoratorCollection decoratorCollection = decoratorGroup.Children;
			if (decoratorCollection == null || decoratorCollection.Count == 0)
			{
				return;
			}
			Stack<DecoratorCollection> stack = new Stack<DecoratorCollection>();
			stack.Push(decoratorCollection);
			do
			{
				decoratorCollection = stack.Pop();
				for (int i = decoratorCollection.Count - 1; i > -1; i--)
				{
					DecoratorBase decoratorBase = decoratorCollection[i];
					TreeNavigationResult treeNavigationResult = action(decoratorBase);
					if (treeNavigationResult == TreeNavigationResult.Stop)
					{
						return;
					}
					if (treeNavigationResult != TreeNavigationResult.SkipThisBranch)
					{
						decoratorGroup = (decoratorBase as DecoratorGroup);
						if (decoratorGroup != null)
						{
							DecoratorCollection decoratorCollection2 = decoratorGroup.Children;
							if (decoratorCollection2 != null && decoratorCollection2.Count != 0)
							{
								stack.Push(decoratorCollection2);
							}
						}
					}
				}
			}
			while (stack.Count != 0);
		}

		/// <summary>
		/// Maps the mouse position to fractions of the decorated element's rendered size. Example:
		/// a point at (50, 25) in a 200×100 output gives (0.25, 0.25).
		/// </summary>
		protected Point GetRelativeCenterPoint(MouseEventArgs e)
		{
			System.Windows.FrameworkElement output = this.DecoratedElement.Output;
			Size renderSize = output.RenderSize;
			Point position = e.GetPosition(output);
			return new Point(position.X / renderSize.Width, position.Y / renderSize.Height);
		}

		/// <summary>
		/// Looks only at direct children; a non-group never has dirty children.
		/// </summary>
		private bool HaveDirtyChild()
		{
			DecoratorGroup decoratorGroup = this as DecoratorGroup;
			return decoratorGroup != null && (from d in decoratorGroup.Children
			where d._isDirty != 0
			select d).Any<DecoratorBase>();
		}

		protected virtual void OnActiveChanged()
		{
		}

		/// <summary>
		/// Changes in the document tree always drop the cached rasterized image.
		/// </summary>
		protected sealed override void OnCollectionChanged(DocumentItem source, DocumentCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(source, e);
			this.RasterizedImage = null;
			// Changes to an element whose nearest decorator ancestor is this one do not make the
			// effect dirty.
			if (source is ElementBase && source.FindLogicalParent<DecoratorBase>() == this)
			{
				return;
			}
			this._isDirty = 1;
			this.IsEffectDirty = true;
			// A change coming from outside this decorator's own subtree also discards the input,
			// so a new rasterized input must be supplied.
			if (source != this && source.FindLogicalParent<DecoratorBase>() != this)
			{
				this.SetInput(null);
			}
		}

		/// <summary>
		/// Clearing the rasterized image forces a fresh effect render as well.
		/// </summary>
		protected internal override void OnClearRasterizedImage()
		{
			base.OnClearRasterizedImage();
			this._isDirty = 1;
			this.IsEffectDirty = true;
		}

		protected virtual void OnDecoratedElementChanged(ElementBase oldValue, ElementBase newValue)
		{
		}

		protected virtual void OnInputChanged(System.Windows.FrameworkElement oldValue, System.Windows.FrameworkElement newValue)
		{
		}

		/// <summary>
		/// Visibility can add or remove the blend, and a hidden decorator gets zero padding through
		/// UpdatePadding.
		/// </summary>
		protected override void OnIsVisibleInternalChanged()
		{
			this.CaptureRasterize();
			DecoratorBase.Blend blend = this.CreateRemoveBlend();
			if (blend == null)
			{
				return;
			}
			blend.IsEffectVisible = this.IsVisibleInternal;
			this.UpdatePadding();
		}

		protected internal virtual void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
		{
		}

		protected internal virtual void OnMouseMove(System.Windows.Input.MouseEventArgs e)
		{
		}

		protected virtual void OnPaddingChanged(System.Windows.Thickness oldPadding, System.Windows.Thickness newPadding)
		{
		}

		protected virtual void OnPrepareForRender()
		{
		}

		protected sealed override void OnPropertyChanged(DocumentItem source, DocumentPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(source, e);
			// Selection, naming, thumbnail and geometry changes are ignored entirely; they neither
			// clear the raster nor dirty the effect.
			if (e.Property == DocumentItem.ThumbnailProperty || e.Property == DocumentItem.DisplayNameProperty || e.Property == ElementBase.GeometryProperty || e.Property == ElementGroup.IsChildSelectedProperty || e.Property == ElementGroup.IsChildSelectedWithinProperty || e.Property == DocumentItem.IsSelectedProperty)
			{
				return;
			}
			this.RasterizedImage = null;
			// Visibility, transition, inversion and mask on this decorator are applied by the
			// blend without re-running the effect, so they only clear the raster. Changes from its
			// own child elements are likewise not treated as effect changes.
			if ((source == this && (e.Property == DocumentItem.IsVisibleProperty || e.Property == DecoratorBase.TransitionLevelProperty || e.Property == DecoratorBase.IsMaskInvertedProperty || e.Property == DecoratorBase.MaskProperty)) || (source is ElementBase && source.FindLogicalParent<DecoratorBase>() == this))
			{
				return;
			}
			this._isDirty = 1;
			this.IsEffectDirty = true;
			if (source != this && source.FindLogicalParent<DecoratorBase>() != this)
			{
				this.SetInput(null);
			}
		}

		protected virtual void OnRenderAsync(RenderContext context)
		{
		}

		/// <summary>
		/// Default readiness means only that input exists; subclasses can add their own conditions.
		/// </summary>
		protected virtual bool OnRequestIsContentReady()
		{
			return this.Input != null;
		}

		protected virtual void OnSizeChanged(System.Windows.Size oldValue, System.Windows.Size newValue)
		{
		}

		protected virtual void OnUnPrepareForRender()
		{
		}

		/// <summary>
		/// Must precede RenderAsync: it decides whether the effect runs, marks the pass as in
		/// progress (2), and rasterizes the mask that RenderAsync blends with.
		/// </summary>
		internal void PrepareForRender()
		{
			this.IsPreparedForRender = true;
			// Both 1 and 2 count as dirty, so a pass that never completed renders again.
			this._isRender = this._isDirty > 0;
			this._isDirty = 2;
			if (this._isRender)
			{
				this.OnPrepareForRender();
			}
			Mask mask = this.Mask;
			if (mask != null)
			{
				mask.RasterizeMask();
			}
		}

		internal void RaiseOnActiveChanged()
		{
			this.OnActiveChanged();
		}

		/// <summary>
		/// Runs the subclass effect only when PrepareForRender flagged it; otherwise the cached
		/// result is replayed. A disposed context leaves the previous result untouched.
		/// </summary>
		internal void RenderAsync(RenderContext context)
		{
			if (this._isRender)
			{
				this.OnRenderAsync(context);
				if (!context.IsDisposed)
				{
					this._renderedResult = context.OutputCached;
				}
			}
			else if (this._renderedResult != null)
			{
				context.RenderEffect(this._renderedResult);
			}
			// Blending always happens last. With no mask, or a mask not yet rasterized, a null
			// bitmap is passed along with the transition level and inversion.
			Mask mask = this.Mask;
			BitmapCached bitmapCached = (mask != null) ? mask.RasterizedImage : null;
			System.Windows.Media.Imaging.BitmapSource bitmap = (bitmapCached != null) ? bitmapCached.Bitmap : null;
			context.RenderBlend(bitmap, this._transitionLevel, this._isMaskInverted);
		}

		/// <summary>
		/// Switching targets invalidates everything derived from the old one: raster, dirty state
		/// and the cached effect result.
		/// </summary>
		private void SetDecoratedElement(ElementBase element)
		{
			ElementBase decoratedElement = this._decoratedElement;
			this._decoratedElement = element;
			this.RasterizedImage = null;
			this._isDirty = 1;
			this.IsEffectDirty = true;
			this.RenderedResult = null;
			this.RasterizedImage = null;
			this.OnDecoratedElementChanged(decoratedElement, element);
		}

		/// <summary>
		/// A null bitmap drops the input; a non-null one reuses or creates the VirtualImage.
		/// </summary>
		internal void SetInput(BitmapCached bitmapCached)
		{
			VirtualImage input = this._input;
			if (bitmapCached == null)
			{
				this._input = null;
			}
			else
			{
				if (this._input == null)
				{
					this._input = new VirtualImage
					{
						IsHitTestVisible = false
					};
				}
				this._input.BitmapCached = bitmapCached;
			}
			// Replacing one bitmap with another keeps the same VirtualImage, so the method stops
			// here. Only null-to-input and input-to-null transitions rebuild the blend, notify the
			// subclass and refresh readiness.
			if (input == this._input)
			{
				return;
			}
			// The input change may add or remove the blend; an existing blend gets the new input
			// explicitly, because a reused blend is returned untouched.
			if (this.CreateRemoveBlend() != null)
			{
				this._blend.Input = this._input;
			}
			this.OnInputChanged(input, this._input);
			this.UpdateIsContentReady();
		}

		/// <summary>
		/// Ends a render pass started by PrepareForRender.
		/// </summary>
		internal void UnPrepareForRender()
		{
			this.IsPreparedForRender = false;
			if (this._isRender)
			{
				this.OnUnPrepareForRender();
			}
			// Becomes clean only when a result exists, nothing changed since PrepareForRender
			// (still 2), and no direct child is dirty. Example: a property change during the pass
			// sets 1 and the decorator stays dirty.
			if (this.RenderedResult != null && this._isDirty == 2 && !this.HaveDirtyChild())
			{
				this._isDirty = 0;
				this.IsEffectDirty = false;
			}
			this.UpdateIsContentReady();
		}

		protected void UpdateIsContentReady()
		{
			this.IsContentReady = this.OnRequestIsContentReady();
		}

		/// <summary>
		/// A hidden decorator's blend gets zero padding, so the input rectangle is not offset.
		/// </summary>
		private void UpdatePadding()
		{
			if (this._blend != null)
			{
				this._blend.Padding = (this.IsVisibleInternal ? this._padding : default(System.Windows.Thickness));
			}
		}

		/// <summary>
		/// The field is updated before the blend reads it, so the getter and the blend agree.
		/// </summary>
		private static void HandleIsMaskInvertedChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			DecoratorBase decoratorBase = (DecoratorBase)o;
			decoratorBase.CaptureRasterize();
			decoratorBase._isMaskInverted = (bool)e.NewValue;
			if (decoratorBase._blend != null)
			{
				decoratorBase._blend.IsMaskInverted = decoratorBase._isMaskInverted;
			}
		}

		/// <summary>
		/// The old mask is detached from this decorator before the new one is attached and given
		/// the current padding.
		/// </summary>
		private static void HandleMaskChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			DecoratorBase decoratorBase = (DecoratorBase)o;
			decoratorBase.CaptureRasterize();
			if (decoratorBase._mask != null)
			{
				decoratorBase._mask.SetParent(null, null);
			}
			decoratorBase._mask = (Mask)e.NewValue;
			if (decoratorBase._mask != null)
			{
				decoratorBase._mask.SetParent(decoratorBase, decoratorBase);
				decoratorBase._mask.Padding = decoratorBase._padding;
			}
			// The mask may create or remove the blend; an existing blend is handed the new mask
			// explicitly.
			DecoratorBase.Blend blend = decoratorBase.CreateRemoveBlend();
			if (blend != null)
			{
				blend.Mask = decoratorBase._mask;
			}
		}

		/// <summary>
		/// The field is stored before the decorated element and blend are updated, since both read
		/// the current padding from it.
		/// </summary>
		private static void HandlePaddingChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			DecoratorBase decoratorBase = (DecoratorBase)o;
			System.Windows.Thickness thickness = decoratorBase._padding;
			System.Windows.Thickness thickness2 = (System.Windows.Thickness)e.NewValue;
			decoratorBase._padding = thickness2;
			if (decoratorBase._decoratedElement != null)
			{
				decoratorBase._decoratedElement.UpdateMaskSizeAndPadding();
			}
			decoratorBase.UpdatePadding();
			decoratorBase.OnPaddingChanged(thickness, thickness2);
		}

		/// <summary>
		/// The level may cross 1.0, so the blend may need to be created or removed before receiving
		/// the value.
		/// </summary>
		private static void HandleTransitionLevelChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			DecoratorBase decoratorBase = (DecoratorBase)o;
			decoratorBase._transitionLevel = (double)e.NewValue;
			DecoratorBase.Blend blend = decoratorBase.CreateRemoveBlend();
			if (blend != null)
			{
				blend.TransitionLevel = decoratorBase._transitionLevel;
			}
		}

		/// <summary>
		/// Layer placed between InternalOutput and Output. Its input is exposed as InputBrush, a
		/// cached brush of a transparent panel holding a rectangle filled with the input and sized
		/// to it.
		/// </summary>
		private abstract class Blend : System.Windows.FrameworkElement
		{
			private System.Windows.FrameworkElement _input;

			/// <summary>
			/// Built once in the constructor and passed to the subclass effect; it keeps reflecting
			/// the rectangle as Input and Padding change.
			/// </summary>
			protected readonly System.Windows.Media.Brush InputBrush;

			private readonly System.Windows.Shapes.Rectangle _inputRect;

			internal abstract System.Windows.FrameworkElement InternalOutput { set; }
			internal abstract bool IsEffectVisible { set; }
			internal abstract bool IsMaskInverted { set; }
			internal abstract Mask Mask { set; }
			internal abstract double TransitionLevel { set; }

			protected Blend()
			{
				this._inputRect = new System.Windows.Shapes.Rectangle
				{
					StrokeThickness = 0.0
				};
				StretchPanel obj = new StretchPanel
				{
					Background = System.Windows.Media.Brushes.Transparent,
					Children = 
					{
						this._inputRect
					}
				};
				this.InputBrush = new System.Windows.Media.BitmapCacheBrush(obj);
			}

			/// <summary>
			/// Clears the input, output and mask so their visual children are released and the
			/// input's SizeChanged handler is removed; called before a blend is replaced or
			/// dropped.
			/// </summary>
			internal void Dispose()
			{
				this.Input = null;
				this.InternalOutput = null;
				this.Mask = null;
			}

			private void HandleInputSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
			{
				this._inputRect.Width = e.NewSize.Width;
				this._inputRect.Height = e.NewSize.Height;
			}

			/// <summary>
			/// The old input's handler is removed before the new one is attached, and the rectangle
			/// takes the new input's current size so it is right before the next SizeChanged.
			/// </summary>
			internal System.Windows.FrameworkElement Input
			{
				set
				{
					if (this._input != null)
					{
						this._input.SizeChanged -= new System.Windows.SizeChangedEventHandler(this.HandleInputSizeChanged);
					}
					if (value != null)
					{
						value.SizeChanged += new System.Windows.SizeChangedEventHandler(this.HandleInputSizeChanged);
						this._inputRect.Width = value.ActualWidth;
						this._inputRect.Height = value.ActualHeight;
					}
					this._inputRect.Fill = new System.Windows.Media.BitmapCacheBrush(value);
					this._input = value;
				}
			}

			/// <summary>
			/// Padding is applied as the rectangle's margin, which offsets the input inside the
			/// panel captured by InputBrush.
			/// </summary>
			internal System.Windows.Thickness Padding
			{
				set
				{
					this._inputRect.Margin = value;
				}
			}
		}

		/// <summary>
		/// Display-mode blend: renders InternalOutput with a NormalBlend effect that also takes the
		/// input brush and optional mask brush. It is not hit-testable.
		/// </summary>
		private sealed class DecoratorBlend : DecoratorBase.Blend
		{
			private int _childCount;

			private System.Windows.FrameworkElement _internalOutput;

			private FastPresenter _maskPresenter;

			private readonly NormalBlend _effect;

			/// <summary>
			/// Child count is kept in step with which of the two children exist: 0, 1 or 2.
			/// </summary>
			protected override int VisualChildrenCount
			{
				get
				{
					return this._childCount;
				}
			}

			internal override FrameworkElement InternalOutput
			{
				set
				{
					if (this._internalOutput == value)
					{
						return;
					}
					// Removing the output leaves only the mask presenter, if present, as a child.
					if (value == null)
					{
						base.RemoveVisualChild(this._internalOutput);
						this._childCount = ((this._maskPresenter == null) ? 0 : 1);
					}
					else
					{
						if (this._internalOutput != null)
						{
							base.RemoveVisualChild(this._internalOutput);
						}
						base.AddVisualChild(value);
						this._childCount = ((this._maskPresenter == null) ? 1 : 2);
					}
					this._internalOutput = value;
					base.InvalidateMeasure();
					base.InvalidateArrange();
				}
			}

			internal override bool IsMaskInverted
			{
				set
				{
					this._effect.IsInverted = value;
				}
			}

			internal override bool IsEffectVisible
			{
				set
				{
					this._effect.IsVisible = value;
				}
			}

			internal override Mask Mask
			{
				set
				{
					// The presenter is removed only if one exists; a null mask with no presenter
					// changes nothing but still invalidates layout.
					if (value == null && this._maskPresenter != null)
					{
						this._childCount = ((this._internalOutput == null) ? 0 : 1);
						this._maskPresenter.Content = null;
						base.RemoveVisualChild(this._maskPresenter);
						this._effect.Mask = null;
					}
					else
					{
						if (value != null)
						{
							if (this._maskPresenter == null)
							{
								this._childCount = ((this._internalOutput == null) ? 1 : 2);
								// The mask output is hosted at zero opacity and without hit
								// testing, so it is part of this visual tree while the effect
								// receives it through a cached brush.
								this._maskPresenter = new FastPresenter
								{
									Opacity = 0.0,
									IsHitTestVisible = false
								};
								base.AddVisualChild(this._maskPresenter);
							}
							this._maskPresenter.Content = value.Output;
							this._effect.Mask = new System.Windows.Media.BitmapCacheBrush(value.Output);
						}
					}
					base.InvalidateMeasure();
					base.InvalidateArrange();
				}
			}

			internal override double TransitionLevel
			{
				set
				{
					this._effect.TransitionLevel = value;
				}
			}

			/// <summary>
			/// The effect is created once and wired to InputBrush here; later property setters only
			/// change its values.
			/// </summary>
			internal DecoratorBlend()
			{
				this.IsHitTestVisible = false;
				NormalBlend normalBlend = new NormalBlend();
				normalBlend.Input = this.InputBrush;
				NormalBlend normalBlend2 = normalBlend;
				this.Effect = normalBlend2;
				this._effect = normalBlend2;
			}

			protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
			{
				Rect finalRect = new Rect(finalSize);
				if (this._internalOutput != null)
				{
					this._internalOutput.Arrange(finalRect);
				}
				if (this._maskPresenter != null)
				{
					this._maskPresenter.Arrange(finalRect);
				}
				return finalSize;
			}

			/// <summary>
			/// With a mask, index 0 is the presenter and index 1 the output; without one, every
			/// index returns the output.
			/// </summary>
			protected override System.Windows.Media.Visual GetVisualChild(int index)
			{
				if (index == 0 && this._maskPresenter != null)
				{
					return this._maskPresenter;
				}
				return this._internalOutput;
			}

			protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
			{
				if (this._maskPresenter != null)
				{
					this._maskPresenter.Measure(availableSize);
				}
				if (this._internalOutput == null)
				{
					return default(System.Windows.Size);
				}
				this._internalOutput.Measure(availableSize);
				return this._internalOutput.DesiredSize;
			}
		}

		/// <summary>
		/// Mask-editing blend: InternalOutput is hidden inside a zero-opacity MaskedElement and
		/// reaches the NormalMaskBlend effect only as a brush, while the mask output is a visible
		/// child that can be edited.
		/// </summary>
		private sealed class MaskBlend : DecoratorBase.Blend
		{
			private int _childCount;

			private readonly DecoratorBase.MaskBlend.MaskedElement _maskedElement;

			private System.Windows.FrameworkElement _mask;

			private readonly NormalMaskBlend _effect;

			protected override int VisualChildrenCount
			{
				get
				{
					return this._childCount;
				}
			}

			/// <summary>
			/// The same element is both hosted in MaskedElement and wrapped in the brush the effect
			/// samples.
			/// </summary>
			internal override FrameworkElement InternalOutput
			{
				set
				{
					this._maskedElement.Content = value;
					this._effect.SetValue(NormalMaskBlend.InternalOutputProperty, new System.Windows.Media.BitmapCacheBrush(value));
				}
			}

			internal override bool IsMaskInverted
			{
				set
				{
					this._effect.IsInverted = value;
				}
			}

			internal override bool IsEffectVisible
			{
				set
				{
					this._effect.IsVisible = value;
				}
			}

			/// <summary>
			/// Unlike DecoratorBlend, the mask's Output element is added here as a direct child,
			/// and the old one is removed.
			/// </summary>
			internal override Mask Mask
			{
				set
				{
					System.Windows.FrameworkElement frameworkElement = (value == null) ? null : value.Output;
					if (frameworkElement == this._mask)
					{
						return;
					}
					base.AddVisualChild(frameworkElement);
					base.RemoveVisualChild(this._mask);
					base.InvalidateMeasure();
					base.InvalidateArrange();
					// MaskedElement is always child 0, so the count is 1 without a mask and 2 with
					// one.
					this._childCount = ((frameworkElement == null) ? 1 : 2);
					this._mask = frameworkElement;
				}
			}

			internal override double TransitionLevel
			{
				set
				{
					this._effect.SetValue(NormalMaskBlend.TransitionLevelProperty, value);
				}
			}

			/// <summary>
			/// Child 0 exists from construction, so the count starts at 1.
			/// </summary>
			internal MaskBlend()
			{
				this.Effect = (this._effect = new NormalMaskBlend());
				this._effect.SetValue(NormalMaskBlend.InputProperty, this.InputBrush);
				this._childCount = 1;
				this._maskedElement = new DecoratorBase.MaskBlend.MaskedElement();
				base.AddVisualChild(this._maskedElement);
			}

			protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
			{
				System.Windows.Rect finalRect = new System.Windows.Rect(finalSize);
				this._maskedElement.Arrange(finalRect);
				if (this._mask != null)
				{
					this._mask.Arrange(finalRect);
				}
				return finalSize;
			}

			/// <summary>
			/// Index 0 is always MaskedElement; any other index returns the mask output.
			/// </summary>
			protected override System.Windows.Media.Visual GetVisualChild(int index)
			{
				if (index == 0)
				{
					return this._maskedElement;
				}
				return this._mask;
			}

			protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
			{
				this._maskedElement.Measure(availableSize);
				if (this._mask != null)
				{
					this._mask.Measure(availableSize);
				}
				return this._maskedElement.DesiredSize;
			}

			/// <summary>
			/// Fills the full render size with a transparent brush, which gives the whole blend a
			/// hit-testable surface.
			/// </summary>
			protected override void OnRender(DrawingContext drawingContext)
			{
				base.OnRender(drawingContext);
				drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
			}

			/// <summary>
			/// Zero-opacity host for one element, keeping it in the visual tree without showing it;
			/// its count is 0 with no content and 1 otherwise.
			/// </summary>
			private sealed class MaskedElement : FrameworkElement
			{
				private int _childCount;

				private System.Windows.FrameworkElement _content;

				protected override int VisualChildrenCount
				{
					get
					{
						return this._childCount;
					}
				}

				/// <summary>
				/// A new element is added before the old one is removed, and assigning the same
				/// element does nothing.
				/// </summary>
				internal System.Windows.FrameworkElement Content
				{
					set
					{
						if (this._content == value)
						{
							return;
						}
						base.AddVisualChild(value);
						base.RemoveVisualChild(this._content);
						base.InvalidateMeasure();
						base.InvalidateArrange();
						this._content = value;
						this._childCount = ((value == null) ? 0 : 1);
					}
				}

				internal MaskedElement()
				{
					this.Opacity = 0.0;
				}

				protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
				{
					if (this._content != null)
					{
						this._content.Arrange(new System.Windows.Rect(finalSize));
					}
					return finalSize;
				}

				protected override System.Windows.Media.Visual GetVisualChild(int index)
				{
					return this._content;
				}

				protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
				{
					if (this._content == null)
					{
						return default(System.Windows.Size);
					}
					this._content.Measure(availableSize);
					return this._content.DesiredSize;
				}
			}
		}
	}
}
