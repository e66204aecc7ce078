/*
 * Hosts the panel for applying one decorator effect to the element currently being edited.
 * Activation checks the editing state, snapshots the document as the artboard's compare image,
 * adds the decorator through AddDecoratorCommand and places a new DecoratorItemPane in the
 * template placeholder. Apply and cancel detach the decorator-change handler, clear the pane,
 * forward to the pane's own command and release the compare image. A close request prompts the
 * user unless the effect would change nothing, and changes to EditedElement or Decorator recompute
 * whether the toolbox is enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Commands;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Controls.Helpers;
using Telranix.MediaExpert.Editor.FileTypes;
using Telranix.MediaExpert.Editor.Helpers;
using Helper = Telranix.MediaExpert.Editor.Helpers.Helper;
using BRAVATRO.Shell.Properties;
using BRAVATRO.Shell.Settings;

namespace BRAVATRO.Shell.Controls
{
    public sealed class EffectToolboxControl : ToolboxControl
    {
        #region Fields

        private DecoratorItemPane _decoratorItemPane;
        private ContentControl _decoratorItemPanePlaceholder;
        /// <summary>
        /// One delegate instance used for every subscribe and unsubscribe on
        /// DecoratorContext.Current.WeakDecoratorChanged; holding it in a field keeps it referenced
        /// as long as the control.
        /// </summary>
        private readonly ValueChangedEventHandler<DecoratorBase> _handleDecoratorChanged;

        #endregion

        #region Constructors

        static EffectToolboxControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EffectToolboxControl), new FrameworkPropertyMetadata(typeof(EffectToolboxControl)));
        }

        public EffectToolboxControl()
        {
            _handleDecoratorChanged = HandleDecoratorChanged;
            this.Bind(EditedElementProperty, DecoratorContext.Current, DecoratorContext.EditedElementProperty);
        }

        #endregion

        private void CleanCompareImage()
        {
            Artboard artboard = EditorContext.Current.Editor.Artboard;

            Action act = () =>
            {
                // Runs later on the dispatcher and clears the snapshot only if the toolbox current
                // by then is not another EffectToolboxControl, so moving straight to a different
                // effect keeps the compare image.
                if ((ToolboxControl.Current as EffectToolboxControl) == null)
                {
                    artboard.CompareImage = null;
                }
            };
            // Split view is turned off at once, while the image itself is cleared only in the
            // deferred action.
            artboard.SplitMode = ArtboardSplitMode.None;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, act);
        }

        private void HandleDecoratorChanged(object sender, ValueChangedEventArgs<DecoratorBase> e)
        {
            if (IsExpanded)
            {
                CancelCommand.Execute(null);
            }
        }

        #region Toolbox event handlers

        protected override void OnActivated()
        {
            EditorContext editorContext = EditorContext.Current;
            RenderingInfo renderingInfo = editorContext.RenderingInfo;
            ElementBase edited = DecoratorContext.Current.EditedElement;

            Element element = edited as Element;
            // Since && binds tighter than ||, this cancels when a dirty effect is pending outside
            // a cancel, when nothing is being edited, or when a text effect targets an Element
            // whose Child is not OutlineText.
            if ((renderingInfo.IsEffectDirty && !renderingInfo.IsCancelling) || edited == null || (element != null && !(element.Child is OutlineText)) && Decorator.IsTextEffect)
            {
                CancelCommand.Execute(null);
                return;
            }

            base.OnActivated();

            Artboard artboard = editorContext.Editor.Artboard;
            // The 96 DPI snapshot is taken only if none exists, so reactivating before the
            // deferred clear in CleanCompareImage reuses the earlier image.
            if (artboard.CompareImage == null)
            {
                Document document = editorContext.Document;
                artboard.CompareImage = BitmapSourceHelper.Rasterize(document, null, 96.0, 96.0, null);
            }

            // With effect preview turned off in shell settings, the command is told to only create
            // the effect.
            bool onlyCreateEffect = !ShellSettingsService.Current.Settings.ShowEffectPreview;
            AddDecoratorCommand.Parameter parameter = new AddDecoratorCommand.Parameter(Decorator, onlyCreateEffect);

            AddDecoratorCommand command = Helper.GetService<AddDecoratorCommand>();
            command.Execute(parameter);

            _decoratorItemPanePlaceholder.Content = _decoratorItemPane = new DecoratorItemPane {ParentApplyCommand = ApplyCommand, ParentCancelCommand = CancelCommand};
            _decoratorItemPane.Activate(false);

            DecoratorContext.Current.WeakDecoratorChanged += _handleDecoratorChanged;
        }

        protected override void OnApplied()
        {
            // Unsubscribing first keeps decorator changes made while applying from reaching
            // HandleDecoratorChanged and triggering CancelCommand.
            DecoratorContext.Current.WeakDecoratorChanged -= _handleDecoratorChanged;

            DecoratorItemPane cachedDecoratorItemPane = _decoratorItemPane;
            if (cachedDecoratorItemPane != null)
            {
                // The field and placeholder are cleared before the pane's command runs, so
                // anything reaching OnApplied or OnCancelled during it finds no pane to run again.
                _decoratorItemPane = null;
                _decoratorItemPanePlaceholder.Content = null;
                cachedDecoratorItemPane.ApplyCommand.Execute(null);
            }
            CleanCompareImage();
            base.OnApplied();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _decoratorItemPanePlaceholder = GetTemplateChild("PART_DecoratorItemPanePlaceholder") as ContentControl;
        }

        protected override void OnCancelled()
        {
            DecoratorContext.Current.WeakDecoratorChanged -= _handleDecoratorChanged;

            ElementBase element = null;

            if (_decoratorItemPane != null)
            {
                DecoratorItemPane cachedDecoratorItemPane = _decoratorItemPane;

                DecoratorBase cachedDecorator = cachedDecoratorItemPane.Decorator;
                if (cachedDecorator != null)
                {
                    // The decorated element is read before the pane's CancelCommand runs; it only
                    // decides whether IsCancelling is set afterwards.
                    element = cachedDecorator.DecoratedElement;
                }

                _decoratorItemPane = null;
                _decoratorItemPanePlaceholder.Content = null;
                cachedDecoratorItemPane.CancelCommand.Execute(null);
            }

            CleanCompareImage();
            base.OnCancelled();

            if (element != null)
            {
                // Setting IsCancelling lets the next OnActivated pass its first check even while
                // IsEffectDirty is still true.
                EditorContext.Current.RenderingInfo.IsCancelling = true;
            }
        }

        protected override CloseResponse OnCloseRequest()
        {
            // Returns Cancel without a prompt when the effect could not show: no pane or
            // decorator, a hidden decorator, TransitionLevel 0, or a mask with no children that is
            // not inverted.
            if ((_decoratorItemPane == null) || (_decoratorItemPane.Decorator == null) || !_decoratorItemPane.Decorator.IsVisible || (_decoratorItemPane.Decorator.TransitionLevel == 0) || ((_decoratorItemPane.Decorator.Mask != null) && ((_decoratorItemPane.Decorator.Mask.Children.Count == 0)) && (!_decoratorItemPane.Decorator.IsMaskInverted)))
            {
                // If the effect is not visible then we don't want to show a message 
                // that says the effect will be applied 'to your photo and design'. There would 
                // be nothing to cancel on the design.
                return CloseResponse.Cancel;
            }

            string decoratorName = DisplayInfo.GetDisplayName(this.Decorator);
            string message = string.Format(Properties.Resources.PromptSaveEffect, decoratorName);
            // Yes is the default button; Yes maps to Apply, No to Cancel and Cancel to Ignore,
            // while any other result falls through to the base response.
            MessageBoxResult result = MessageDialog.Show(message, System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);

            switch (result)
            {
                case MessageBoxResult.Yes:
                    return CloseResponse.Apply;

                case MessageBoxResult.No:
                    return CloseResponse.Cancel;

                case MessageBoxResult.Cancel:
                    return CloseResponse.Ignore;
            }

            return base.OnCloseRequest();
        }

        protected override bool OnRequestIsEnabled()
        {
            if (!base.OnRequestIsEnabled())
            {
                return false;
            }

            DecoratorBase decorator = Decorator;
            ElementBase editedElement = EditedElement;
            Element element = editedElement as Element;

            // Enabled needs both an edited element and a decorator; a text effect additionally
            // needs the edited element to be an Element whose Child is OutlineText.
            return editedElement != null && decorator != null && (!decorator.IsTextEffect || (element != null && element.Child is OutlineText));
        }

        protected override void OnUnload()
        {
            base.OnUnload();

            DecoratorContext.Current.WeakDecoratorChanged -= _handleDecoratorChanged;
        }

        #endregion

        #region EditedElement property

        private ElementBase EditedElement
        {
            get { return (ElementBase)GetValue(EditedElementProperty); }
        }

        /// <summary>
        /// Private and only read; its change callback calls UpdateIsEnabled, so the enabled state
        /// follows the element that the constructor binds from DecoratorContext.
        /// </summary>
        private static readonly DependencyProperty EditedElementProperty = DependencyProperty.Register("EditedElement", typeof(ElementBase), typeof(EffectToolboxControl), new UIPropertyMetadata(HandleEditedElementChanged));

        private static void HandleEditedElementChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            EffectToolboxControl sender = (EffectToolboxControl)o;
            sender.UpdateIsEnabled();
        }

        #endregion

        #region Decorator Property

        public DecoratorBase Decorator
        {
            get { return (DecoratorBase)GetValue(DecoratorProperty); }
            set { SetValue(DecoratorProperty, value); }
        }

        public static readonly DependencyProperty DecoratorProperty = DependencyProperty.Register("Decorator", typeof(DecoratorBase), typeof(EffectToolboxControl), new UIPropertyMetadata(HandleDecoratorChanged));

        /// <summary>
        /// Static change callback for the Decorator property, distinct from the instance
        /// HandleDecoratorChanged that handles DecoratorContext events.
        /// </summary>
        private static void HandleDecoratorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            EffectToolboxControl sender = (EffectToolboxControl)o;
            sender.UpdateIsEnabled();
        }

        #endregion
    }
}
