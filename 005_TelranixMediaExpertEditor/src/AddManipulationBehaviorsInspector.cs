/*
 * Wires pointer manipulation behaviors onto the visual output of an inspected element during a
 * wiring inspection, and strips the move, adorned move, rotate, rescale and resize behaviors
 * during any other inspection. OnInspect checks for each behavior type before creating one, so
 * repeated wiring inspections never add duplicates. Each Create method pairs its behavior with a
 * ManipulationTransaction: the behavior's start event opens an undo transaction and its completion
 * event commits it. AddBehavior binds the behavior's IsEnabled to a MultiBinding, and its sources
 * depend on the behavior type. MultiBindingConverter combines those sources into one flag that is
 * true only when every source is boolean true.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interactivity;
using Telranix.MediaExpert.Editor.Behaviors;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Properties;
using Telranix.MediaExpert.Editor.Tools;

namespace Telranix.MediaExpert.Editor
{
	/// <summary>
	/// Represents an inspector that adds behaviors to the inspected element.
	/// </summary>
	public sealed class AddManipulationBehaviorsInspector : Inspector
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <c>AddManipulationBehaviorsInspector</c> class.
		/// </summary>
		public AddManipulationBehaviorsInspector()
		{
			// Selected-element feedback is added by default. This is a plain property rather than
			// a dependency property, so it must be set before the inspection runs to have any
			// effect.
			this.ShouldAddElementSelectedBehavior = true;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Builds the enable condition for a behavior and then adds the behavior.
		/// IsManipulationEnabled and an OutlineText editing check are always sources. The
		/// designer's IsActive is a source for every behavior except selected feedback, and the
		/// element's Selector.IsSelected is a source for every behavior except group-bounds and
		/// selected feedback. For example, a RotateBehavior gets IsManipulationEnabled, designer
		/// IsActive, IsSelected and the negated IsEditing, so it is enabled only while all four are
		/// true.
		/// </summary>
		private void AddBehavior<T>(InspectionArgs args, BehaviorCollection behaviors, BehaviorBase<T> behavior) where T : DependencyObject
		{
			// These type tests pick the sources below, and the two flags are never both true for
			// one behavior.
			bool mustManageGroupFeedback = behavior is GroupBoundsBehavior;
			bool mustManageSelectedFeedback = behavior is ElementSelectedBehavior;

			MultiBinding binding = new MultiBinding
			{
				Converter = MultiBindingConverter.Default
			};
			Collection<BindingBase> bindings = binding.Bindings;

			bindings.Add(new Binding
			{
				Path = new PropertyPath(IsManipulationEnabledProperty),
				Source = this
			});

			if (!mustManageSelectedFeedback)
			{
				bindings.Add(new Binding
				{
					Path = new PropertyPath(Designer.IsActiveProperty),
					Source = args.Designer
				});
			}

			if (!mustManageGroupFeedback && !mustManageSelectedFeedback)
			{
				bindings.Add(new Binding
				{
					Path = new PropertyPath(Selector.IsSelectedProperty),
					Source = args.Element
				});
			}

			if (mustManageSelectedFeedback)
			{
				// Do not show the selected feedback adorner when the element is being modified in the contextual UI document designer.
				bindings.Add(new Binding
				{
					Path = new PropertyPath(Designer.IsAttachedProperty),
					Source = DocumentDesigner.Current
				});

				// Do not show the selected feedback adorner when the selection is active.
				bindings.Add(new Binding
				{
					Path = new PropertyPath(Designer.IsActiveProperty),
					Source = SelectionDesigner.Current
				});

				// Do not show the selected feedback adorner when the element is being selected.
				bindings.Add(new Binding
				{
					Path = new PropertyPath(DocumentItem.IsSelectedProperty),
					Source = args.Element
				});
			}

			// Group bounds stay enabled only while the group reports a selected child.
			if (mustManageGroupFeedback)
			{
				bindings.Add(new Binding
				{
					Path = new PropertyPath(ElementGroup.IsChildSelectedProperty),
					Source = args.Element,
				});
			}

			// Only a ResizeBehavior takes this branch. In it, the element's child must itself be
			// an OutlineText (IsOutlineTextConverter yields value is OutlineText) and must not be
			// editing.
			bool isOutlineText = behavior is ResizeBehavior;

			if (isOutlineText)
			{
				bindings.Add(new Binding
				{
					Converter = IsOutlineTextConverter,
					Path = new PropertyPath(Element.ChildProperty),
					Source = args.Element,
				});

				// The "(0).(1)" path reads IsEditing on the element's Child, and NotConverter maps
				// false or null to true. There is no FallbackValue here, so an unresolvable path
				// yields a non-bool value, which MultiBindingConverter treats as false.
				bindings.Add(new Binding
				{
					Converter = NotConverter.Default,
					Path = new PropertyPath("(0).(1)", Element.ChildProperty, OutlineText.IsEditingProperty),
					Source = args.Element,
				});
			}
			else
			{
				// FallbackValue true keeps every other behavior enabled when the IsEditing path
				// cannot be resolved on the child.
				bindings.Add(new Binding
				{
					Converter = NotConverter.Default,
					Path = new PropertyPath("(0).(1)", Element.ChildProperty, OutlineText.IsEditingProperty),
					Source = args.Element,
					FallbackValue = true,
				});
			}

			// Binding before adding means the behavior already carries its enable condition when
			// the collection attaches it.
			BindingOperations.SetBinding(behavior, BehaviorBase<T>.IsEnabledProperty, binding);
			behaviors.Add(behavior);
		}

		/// <summary>
		/// Each created behavior gets its own transaction. The transaction is captured by the event
		/// handlers, so it lives as long as the behavior's subscriptions do.
		/// </summary>
		private AdornedMoveBehavior CreateAdornedMoveBehavior(InspectionArgs args)
		{
			ManipulationTransaction transaction = new ManipulationTransaction(Resources.Move, args.Element, args.Designer.Document.UndoService);
			AdornedMoveBehavior behavior = new AdornedMoveBehavior
			{
				AdornerStyle = this.MoveAdornerStyle,
			};

			behavior.MoveStarted += (o, e) => transaction.CreateUndoTransaction();
			behavior.MoveCompleted += (o, e) => transaction.CommitUndoTransaction();

			return behavior;
		}

		private ElementSelectedBehavior CreateElementSelectedBehavior()
		{
			ElementSelectedBehavior behavior = new ElementSelectedBehavior
			{
				AdornerStyle = this.ElementSelectedAdornerStyle,
			};

			return behavior;
		}

		private GroupBoundsBehavior CreateGroupBoundsBehavior()
		{
			GroupBoundsBehavior behavior = new GroupBoundsBehavior
			{
				AdornerStyle = this.GroupBoundsAdornerStyle,
			};
			return behavior;
		}

		private MoveBehavior CreateMoveBehavior(InspectionArgs args)
		{
			// Reads Selector.IsSelected on the PointerTool value. FallbackValue true means an
			// unset PointerTool (so an unresolvable path) does not block moving.
			PropertyPath path = new PropertyPath("(0).(1)", PointerToolProperty, Selector.IsSelectedProperty);

			// MoveBehavior bypasses AddBehavior. Its condition does not include the element's own
			// IsSelected or the OutlineText editing check, only the pointer tool, the designer's
			// IsActive and IsManipulationEnabled.
			MultiBinding binding = new MultiBinding
			{
				Converter = MultiBindingConverter.Default,
				Bindings =
				{
					new Binding
					{
						Path = path,
						Source = this,
						FallbackValue = true,
					},
					new Binding
					{
						Path = new PropertyPath(Designer.IsActiveProperty),
						Source = args.Designer
					},
					new Binding
					{
						Path = new PropertyPath(IsManipulationEnabledProperty),
						Source = this
					}
				}
			};

			// For groups, NotConverter turns IsChildSelectedWithin true into false, so the group
			// cannot be moved while a child inside it is selected.
			if (args.Element is ElementGroup)
			{
				binding.Bindings.Add(
					new Binding
					{
						Path = new PropertyPath(ElementGroup.IsChildSelectedWithinProperty),
						Source = args.Element,
						Converter = NotConverter.Default,
					}
				);
			}

			ManipulationTransaction transaction = new ManipulationTransaction(Resources.Move, args.Element, args.Designer.Document.UndoService);
			MoveBehavior behavior = new MoveBehavior();
			behavior.MoveStarted += (o, e) => transaction.CreateUndoTransaction();
			behavior.MoveCompleted += (o, e) => transaction.CommitUndoTransaction();

			// The caller adds the behavior to the collection; only the binding is set here.
			BindingOperations.SetBinding(behavior, BehaviorBase<FrameworkElement>.IsEnabledProperty, binding);
			return behavior;
		}

		private RescaleBehavior CreateRescaleBehavior(InspectionArgs args)
		{
			ManipulationTransaction transaction = new ManipulationTransaction(Resources.Rescale, args.Element, args.Designer.Document.UndoService);
			RescaleBehavior behavior = new RescaleBehavior
			{
				AdornerStyle = this.RescaleAdornerStyle,
			};
			behavior.RescaleStarted += (o, e) => transaction.CreateUndoTransaction();
			behavior.RescaleCompleted += (o, e) => transaction.CommitUndoTransaction();

			return behavior;
		}

		/// <summary>
		/// Static because it reads no inspector property; unlike the others, this behavior gets no
		/// adorner style.
		/// </summary>
		private static ResizeBehavior CreateResizeBehavior(InspectionArgs args)
		{
			ManipulationTransaction transaction = new ManipulationTransaction(Resources.Resize, args.Element, args.Designer.Document.UndoService);
			ResizeBehavior behavior = new ResizeBehavior();
			behavior.ResizeStarted += (o, e) => transaction.CreateUndoTransaction();
			behavior.ResizeCompleted += (o, e) => transaction.CommitUndoTransaction();

			return behavior;
		}

		private RotateBehavior CreateRotateBehavior(InspectionArgs args)
		{
			ManipulationTransaction transaction = new ManipulationTransaction(Resources.Rotate, args.Element, args.Designer.Document.UndoService);
			RotateBehavior behavior = new RotateBehavior
			{
				AdornerStyle = this.RotateAdornerStyle,
			};
			behavior.Rotating += (o, e) => transaction.CreateUndoTransaction();
			behavior.Rotated += (o, e) => transaction.CommitUndoTransaction();

			return behavior;
		}

		/// <summary>
		/// Expects at most one behavior of type T. SingleOrDefault throws if the collection holds
		/// two or more, and does nothing when it holds none.
		/// </summary>
		private static void RemoveBehavior<T>(BehaviorCollection collection) where T : Behavior
		{
			T entry = collection.OfType<T>().SingleOrDefault();
			if (entry != null)
			{
				collection.Remove(entry);
			}
		}

		/// <summary>
		/// Inspects an element for the kind of work this inspector provides.
		/// </summary>
		/// <param name="e">The arguments of the inspection.</param>
		protected override void OnInspect(InspectionArgs e)
		{
			ElementBase element = e.Element;
			// Behaviors live on the element's Output, not on the element itself.
			BehaviorCollection behaviors = Interaction.GetBehaviors(element.Output);
			// On a non-wiring inspection, ElementSelectedBehavior and GroupBoundsBehavior are left
			// in place; only the five listed types are removed.
			if (!e.IsWiring)
			{
				RemoveBehavior<MoveBehavior>(behaviors);
				RemoveBehavior<AdornedMoveBehavior>(behaviors);
				RemoveBehavior<RotateBehavior>(behaviors);
				RemoveBehavior<RescaleBehavior>(behaviors);
				RemoveBehavior<ResizeBehavior>(behaviors);
				return;
			}

			// This presence check, like each one after it, makes repeated wiring inspections add
			// nothing new.
			if (!behaviors.OfType<MoveBehavior>().Any())
			{
				behaviors.Add(this.CreateMoveBehavior(e));
			}

			if (!behaviors.OfType<AdornedMoveBehavior>().Any())
			{
				this.AddBehavior(e, behaviors, this.CreateAdornedMoveBehavior(e));
			}

			if (!behaviors.OfType<RotateBehavior>().Any())
			{
				this.AddBehavior(e, behaviors, this.CreateRotateBehavior(e));
			}

			if (!behaviors.OfType<RescaleBehavior>().Any())
			{
				this.AddBehavior(e, behaviors, this.CreateRescaleBehavior(e));
			}

			if (this.ShouldAddElementSelectedBehavior && !behaviors.OfType<ElementSelectedBehavior>().Any())
			{
				this.AddBehavior(e, behaviors, this.CreateElementSelectedBehavior());
			}

			// Resize applies only to Element instances and group bounds only to ElementGroup
			// instances, so an element gets at most one of the two.
			if (element is Element && !behaviors.OfType<ResizeBehavior>().Any())
			{
				this.AddBehavior(e, behaviors, CreateResizeBehavior(e));
			}

			if (element is ElementGroup && !behaviors.OfType<GroupBoundsBehavior>().Any())
			{
				this.AddBehavior(e, behaviors, this.CreateGroupBoundsBehavior());
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the style of the selected element adorner.
		/// </summary>
		public Style ElementSelectedAdornerStyle
		{
			get { return (Style)GetValue(ElementSelectedAdornerStyleProperty); }
			set { SetValue(ElementSelectedAdornerStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style of the group bounds adorners.
		/// </summary>
		public Style GroupBoundsAdornerStyle
		{
			get { return (Style)GetValue(GroupBoundsAdornerStyleProperty); }
			set { SetValue(GroupBoundsAdornerStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the inspected element may be manipulated with a pointer (move, rotate, rescale, ...).
		/// </summary>
		public bool IsManipulationEnabled
		{
			get { return (bool)GetValue(IsManipulationEnabledProperty); }
			set { SetValue(IsManipulationEnabledProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style of the move adorner that is visible during a move manipulation.
		/// </summary>
		public Style MoveAdornerStyle
		{
			get { return (Style)GetValue(MoveAdornerStyleProperty); }
			set { SetValue(MoveAdornerStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the pointer tool.
		/// </summary>
		public Tool PointerTool
		{
			get { return (Tool)GetValue(PointerToolProperty); }
			set { SetValue(PointerToolProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style of the rescale adorners.
		/// </summary>
		public Style RescaleAdornerStyle
		{
			get { return (Style)GetValue(RescaleAdornerStyleProperty); }
			set { SetValue(RescaleAdornerStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style of the rotation adorners.
		/// </summary>
		public Style RotateAdornerStyle
		{
			get { return (Style)GetValue(RotateAdornerStyleProperty); }
			set { SetValue(RotateAdornerStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the selected element adorner should be added when the inspected element is selected.
		/// </summary>
		public bool ShouldAddElementSelectedBehavior
		{
			get;
			set;
		}
		#endregion

		#region Types
		/// <summary>
		/// Yields whether the value is a T; null yields false. ConvertBack is unsupported.
		/// </summary>
		private sealed class IsConverter<T> : IValueConverter
		{
			#region IValueConverter Members
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return value is T;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
			#endregion
		}

		/// <summary>
		/// Negation of IsConverter: null yields true.
		/// </summary>
		private sealed class IsNotConverter<T> : IValueConverter
		{
			#region IValueConverter Members
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return !(value is T);
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
			#endregion
		}

		private sealed class MultiBindingConverter : IMultiValueConverter
		{
			#region Fields
			internal static readonly MultiBindingConverter Default = new MultiBindingConverter();
			#endregion

			#region IMultiValueConverter Members
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
			{
				// Any source that is not a boolean true, such as an unset value from a failed
				// binding, makes the result false. For example, {true, true, UnsetValue} gives
				// false, and an empty array gives true.
				return values.All(v => v is bool && ((bool)v));
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
			#endregion
		}

		/// <summary>
		/// Holds at most one open undo transaction. A second create call while one is open reuses
		/// it, and a commit call with none open does nothing, so unmatched start or completion
		/// events are absorbed.
		/// </summary>
		private sealed class ManipulationTransaction
		{
			#region Fields
			private readonly string _displayName;
			private readonly ElementBase _element;
			private readonly UndoService _undoService;
			private UndoTransaction _undoTransaction;
			#endregion

			#region Constructors
			internal ManipulationTransaction(string displayName, ElementBase element, UndoService undoService)
			{
				this._displayName = displayName;
				this._element = element;
				this._undoService = undoService;
			}
			#endregion

			#region Methods
			public void CommitUndoTransaction()
			{
				if (this._undoTransaction == null)
				{
					return;
				}

				this._undoTransaction.Commit();
				this._undoTransaction = null;
			}

			public void CreateUndoTransaction()
			{
				if (this._undoTransaction != null)
				{
					return;
				}

				// The display name (Move, Rotate, etc.) is attached to the new undo entry.
				this._undoTransaction = this._undoService.CreateUndo();
				DisplayInfo.SetDisplayName(this._undoTransaction, this._displayName);
			}
			#endregion
		}

		private sealed class NotConverter : IValueConverter
		{
			#region Fields
			internal static readonly NotConverter Default = new NotConverter();
			#endregion

			#region IValueConverter Members
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				// Null becomes true, and false becomes true. A non-null value that is not a bool
				// throws on the cast. ConvertBack applies the same negation.
				return value == null || !((bool)value);
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return value == null || !((bool)value);
			}
			#endregion
		}
		#endregion

		#region Fields
		/// <summary>
		/// These are shared single instances; the converters hold no state.
		/// </summary>
		private static readonly IsConverter<OutlineText> IsOutlineTextConverter = new IsConverter<OutlineText>();
		private static readonly IsConverter<TextTool> IsTextToolConverter = new IsConverter<TextTool>();
		private static readonly IsNotConverter<TextTool> IsNotTextToolConverter = new IsNotConverter<TextTool>();

		/// <summary>
		/// Defines the <see cref="ElementSelectedAdornerStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ElementSelectedAdornerStyleProperty = DependencyProperty.Register("ElementSelectedAdornerStyle", typeof(Style), typeof(AddManipulationBehaviorsInspector), new UIPropertyMetadata());

		/// <summary>
		/// Defines the <see cref="GroupBoundsAdornerStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty GroupBoundsAdornerStyleProperty = DependencyProperty.Register("GroupBoundsAdornerStyle", typeof(Style), typeof(AddManipulationBehaviorsInspector), new UIPropertyMetadata());

		/// <summary>
		/// Defines the <see cref="IsManipulationEnabled"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsManipulationEnabledProperty = DependencyProperty.Register("IsManipulationEnabled", typeof(bool), typeof(AddManipulationBehaviorsInspector), new UIPropertyMetadata(true));

		/// <summary>
		/// Defines the <see cref="MoveAdornerStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MoveAdornerStyleProperty = DependencyProperty.Register("MoveAdornerStyle", typeof(Style), typeof(AddManipulationBehaviorsInspector), new UIPropertyMetadata());

		/// <summary>
		/// Defines the <see cref="PointerTool"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PointerToolProperty = DependencyProperty.Register("PointerTool", typeof(Tool), typeof(AddManipulationBehaviorsInspector), new UIPropertyMetadata());

		/// <summary>
		/// Defines the <see cref="RescaleAdornerStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RescaleAdornerStyleProperty = DependencyProperty.Register("RescaleAdornerStyle", typeof(Style), typeof(AddManipulationBehaviorsInspector), new UIPropertyMetadata());

		/// <summary>
		/// Defines the <see cref="RotateAdornerStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RotateAdornerStyleProperty = DependencyProperty.Register("RotateAdornerStyle", typeof(Style), typeof(AddManipulationBehaviorsInspector), new UIPropertyMetadata());
		#endregion
	}
}
