/*
 * Gates a drag-and-drop target. Once attached, it turns on AllowDrop and listens to DragEnter,
 * DragLeave, DragOver and Drop on the element. On DragEnter it picks one effect for the whole
 * hover and caches it in _currentEffect; the choice rests on IsEnabled, on whether the data offers
 * the configured Format or DataType, and on whether the trigger's actions can accept the
 * DragEventArgs. DragOver replays that cached effect instead of checking again. Drop runs the
 * actions only when both the cached effect and the event's own effects are not None.
 */
namespace Telranix.MediaExpert.Browser.Behaviors
{
    using Telranix.MediaExpert.Browser.Helpers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    /// <summary>
    /// Actions get the DragEventArgs itself as their parameter, so an InvokeCommandAction with no
    /// CommandParameter of its own hands the event args to its command.
    /// </summary>
    public class DropTrigger : TriggerBase<FrameworkElement>
    {
        private DragDropAdorner _adorner;
        /// <summary>
        /// SetDropEffect sets this on DragEnter, and DragOver and Drop read it; None means the
        /// current drag is refused.
        /// </summary>
        private DragDropEffects _currentEffect = DragDropEffects.None;
        public static readonly DependencyProperty AdornerTemplateProperty = DependencyProperty.Register("AdornerTemplate", typeof(DataTemplate), typeof(DropTrigger), new UIPropertyMetadata());
        public static readonly DependencyProperty AdornerTemplateSelectorProperty = DependencyProperty.Register("AdornerTemplateSelector", typeof(System.Windows.Controls.DataTemplateSelector), typeof(DropTrigger), new UIPropertyMetadata());
        /// <summary>
        /// Effect reported when a drop is accepted; defaults to Copy.
        /// </summary>
        public static readonly DependencyProperty CanDropEffectProperty = DependencyProperty.Register("CanDropEffect", typeof(DragDropEffects), typeof(DropTrigger), new UIPropertyMetadata(DragDropEffects.Copy));
        /// <summary>
        /// DataType and Format both default to null. With both null, IsFormatOrTypeMatch is false,
        /// so no drop is accepted until one of them is set.
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register("DataType", typeof(Type), typeof(DropTrigger), new UIPropertyMetadata((PropertyChangedCallback) null));
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(DropTrigger), new UIPropertyMetadata((PropertyChangedCallback) null));
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(DropTrigger), new UIPropertyMetadata(true));

        /// <summary>
        /// True when any attached action is not an InvokeCommandAction, because such actions are
        /// not asked. Otherwise it is true only if at least one InvokeCommandAction's command
        /// reports CanExecute for the DragEventArgs. With no actions at all, the count test is 0
        /// &gt; 0 and Any finds nothing, so the result is false and the drop is refused.
        /// </summary>
        protected bool CheckIfAnyActionsCanBeExecuted(DragEventArgs e)
        {
            if (base.Actions.Count < 0)
            {
                return true;
            }
            IEnumerable<InvokeCommandAction> invokeActions = base.Actions.OfType<InvokeCommandAction>();
            return ((base.Actions.Count > invokeActions.Count<InvokeCommandAction>()) || invokeActions.Any<InvokeCommandAction>(delegate (InvokeCommandAction action) {
                return action.Command.CanExecute(e);
            }));
        }

        private void HandleDragEnter(object sender, DragEventArgs e)
        {
            this.SetDropEffect(e);
            // The event is marked handled only when an effect was chosen, so a refused drag keeps
            // routing to other handlers.
            e.Handled = e.Effects != DragDropEffects.None;
        }

        private void HandleDragLeave(object sender, DragEventArgs e)
        {
            if (this._adorner != null)
            {
                this._adorner.Detach();
                this._adorner = null;
            }
        }

        protected void HandleDragOver(object sender, DragEventArgs e)
        {
            // Uses the effect cached at DragEnter; format and CanExecute are not checked again
            // while the pointer moves within the element.
            e.Effects = this._currentEffect;
            e.Handled = this._currentEffect != DragDropEffects.None;
        }

        private void HandleDrop(object sender, DragEventArgs e)
        {
            // Both tests must pass. A drag refused at DragEnter does not invoke the actions, and
            // neither does a Drop event that carries no effect.
            if ((this._currentEffect != DragDropEffects.None) && (e.Effects != DragDropEffects.None))
            {
                base.InvokeActions(e);
            }
        }

        public bool IsFormatOrTypeMatch(DragEventArgs e)
        {
            // Format is tried first, and either match is enough. Example: Format null and DataType
            // set to a type the data offers gives false || true = true.
            return (((this.Format != null) && e.Data.GetDataPresent(this.Format)) || ((this.DataType != null) && e.Data.GetDataPresent(this.DataType)));
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            FrameworkElement associatedObject = base.AssociatedObject;
            // Without AllowDrop the element raises none of the drag events handled here.
            associatedObject.AllowDrop = true;
            associatedObject.DragEnter += new DragEventHandler(this.HandleDragEnter);
            associatedObject.DragLeave += new DragEventHandler(this.HandleDragLeave);
            associatedObject.DragOver += new DragEventHandler(this.HandleDragOver);
            associatedObject.Drop += new DragEventHandler(this.HandleDrop);
        }

        protected override void OnDetaching()
        {
            FrameworkElement associatedObject = base.AssociatedObject;
            associatedObject.DragEnter -= new DragEventHandler(this.HandleDragEnter);
            associatedObject.DragLeave -= new DragEventHandler(this.HandleDragLeave);
            associatedObject.DragOver -= new DragEventHandler(this.HandleDragOver);
            associatedObject.Drop -= new DragEventHandler(this.HandleDrop);
            base.OnDetaching();
        }

        protected void SetDropEffect(DragEventArgs e)
        {
            // The && chain short-circuits, so CanExecute is asked only when the trigger is enabled
            // and the data matches. Example: enabled, Format present and one command whose
            // CanExecute is true gives CanDropEffect (Copy by default); any failed test gives
            // None.
            this._currentEffect = this.IsEnabled && (this.IsFormatOrTypeMatch(e) && this.CheckIfAnyActionsCanBeExecuted(e)) ? this.CanDropEffect : DragDropEffects.None;
            // Writing e.Effects tells the drag source which effect this target accepts.
            e.Effects = this._currentEffect;
        }

        public DataTemplate AdornerTemplate
        {
            get
            {
                return (DataTemplate)base.GetValue(AdornerTemplateProperty);
            }
            set
            {
                base.SetValue(AdornerTemplateProperty, value);
            }
        }

        public System.Windows.Controls.DataTemplateSelector AdornerTemplateSelector
        {
            get
            {
                return (System.Windows.Controls.DataTemplateSelector)base.GetValue(AdornerTemplateSelectorProperty);
            }
            set
            {
                base.SetValue(AdornerTemplateSelectorProperty, value);
            }
        }

        public DragDropEffects CanDropEffect
        {
            get
            {
                return (DragDropEffects)base.GetValue(CanDropEffectProperty);
            }
            set
            {
                base.SetValue(CanDropEffectProperty, value);
            }
        }

        public Type DataType
        {
            get
            {
                return (Type)base.GetValue(DataTypeProperty);
            }
            set
            {
                base.SetValue(DataTypeProperty, value);
            }
        }

        public string Format
        {
            get
            {
                return (string)base.GetValue(FormatProperty);
            }
            set
            {
                base.SetValue(FormatProperty, value);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return (bool)base.GetValue(IsEnabledProperty);
            }
            set
            {
                base.SetValue(IsEnabledProperty, value);
            }
        }
    }
}
