using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Controls;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// Defines a base class for all decorator objects offering WPF built-in effects.
    /// </summary>
	public class WpfEffect : DecoratorBase
    {
        #region Fields

        /// <summary>
        /// Define the identifier for the Effect property.
        /// </summary>
        public static readonly DependencyProperty EffectProperty = DependencyProperty.Register("Effect", typeof(System.Windows.Media.Effects.Effect), typeof(WpfEffect), new UIPropertyMetadata(HandleEffectChanged));

        /// <summary>
        /// Owned by this decorator and built once; it shows either the live effect or the cached
        /// bitmap, never both.
        /// </summary>
        private readonly WpfEffectPresenter _contentPresenter;
        private Effect _effect;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes default values for the base object.
        /// </summary>
        public WpfEffect()
        {
            // The back reference lets the presenter reach this decorator.
            _contentPresenter = new WpfEffectPresenter { Decorator = this };
            // Output wraps the presenter, so whatever the presenter shows is what this decorator
            // outputs.
            InternalOutput = new FastPresenter { Content = _contentPresenter };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Occurs when the active flag changes.
        /// </summary>
        protected override void OnActiveChanged()
        {
            base.OnActiveChanged();
            UpdateEffect();
        }

        /// <summary>
        /// Occurs when the DecoratedElement property changes.
        /// </summary>
        protected override void OnDecoratedElementChanged(ElementBase oldValue, ElementBase newValue)
        {
            base.OnDecoratedElementChanged(oldValue, newValue);
            UpdateEffect();
        }

        /// <summary>
        /// Occurs when the Input property changes.
        /// </summary>
        protected override void OnInputChanged(FrameworkElement oldValue, FrameworkElement newValue)
        {
            // Input is only rehosted inside the presenter, so the effect and padding set on the
            // presenter apply to it.
            _contentPresenter.Content = newValue;
        }

        /// <summary>
        /// Occurs when the visibility changed.
        /// </summary>
        protected override void OnIsVisibleInternalChanged()
        {
            base.OnIsVisibleInternalChanged();
            UpdateEffect();
            UpdatePadding();
        }

        /// <summary>
        /// Occurs when the padding value changed.
        /// </summary>
        protected sealed override void OnPaddingChanged(Thickness oldPadding, Thickness newPadding)
        {
            UpdatePadding();
        }

        /// <summary>
        /// Called when the DecoratedElement is about to render.
        /// </summary>
        protected override void OnPrepareForRender()
        {
            // Render work runs asynchronously, so a frozen copy of the current value is taken
            // here; a frozen Freezable can be read off the UI thread, and later edits to Effect do
            // not change a render in progress.
            Effect effect = Effect;
            if (effect != null)
            {
                effect = effect.CloneCurrentValue();
                effect.Freeze();
            }
            // Null means OnRenderAsync applies no effect.
            _effect = effect;
        }

        /// <summary>
        /// Occurs when the asynchronous computation is to be processed.
        /// </summary>
        /// <param name="context">The rendering data to use to render the decorated element.</param>
        protected override void OnRenderAsync(RenderContext context)
        {
            // Read once into a local so a later clear in OnUnPrepareForRender cannot change the
            // value between the check and the use.
            Effect effect = _effect;
            if (effect != null)
                context.RenderEffect(effect);
        }

        /// <summary>
        /// Occurs when it is time to check if the content is ready.
        /// </summary>
        protected override bool OnRequestIsContentReady()
        {
            // Ready if a rendered result exists, or if the base is ready and the live effect is
            // attached to the presenter.
            return RenderedResult != null || (base.OnRequestIsContentReady() && _contentPresenter.EffectPresenter.Effect != null);
        }

        /// <summary>
        /// Occurs when the rendering is done.
        /// </summary>
        protected override void OnUnPrepareForRender()
        {
            // Remove the effect object
            _effect = null;

            // In preview mode the rendered bitmap replaces the live effect; otherwise the cache is
            // dropped and the live effect is shown again.
            ElementBase element = DecoratedElement;
            if (element != null && element.IsEffectPreview)
            {
                _contentPresenter.BitmapCached = RenderedResult;
                _contentPresenter.EffectPresenter.Effect = null;
            }
            else
            {
                _contentPresenter.BitmapCached = null;
                _contentPresenter.EffectPresenter.Effect = Effect;
            }
        }

        /// <summary>
        /// Determines if the Effect property is supposed to be serialized or not.
        /// </summary>
        public virtual bool ShouldSerializeEffect()
        {
            return true;
        }

        /// <summary>
        /// Update the modified effect on the content presenter.
        /// </summary>
        private void UpdateEffect()
        {
            ElementBase element = DecoratedElement;
            // A hidden decorator or an element in effect preview shows no live effect.
            _contentPresenter.EffectPresenter.Effect = IsVisibleInternal && (element == null || !element.IsEffectPreview) ? Effect : null;
        }

        /// <summary>
        /// Updates the presenter padding.
        /// </summary>
        private void UpdatePadding()
        {
            ElementBase element = DecoratedElement;
            // Padding follows the same rule as the effect, so hidden or preview states get zero
            // padding.
            _contentPresenter.Padding = IsVisibleInternal && (element == null || !element.IsEffectPreview) ? Padding : new Thickness();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the effect to be used as decoration.
        /// </summary>
        [XmlIgnore]
        public Effect Effect
        {
            get { return (Effect)GetValue(EffectProperty); }
            set { SetValue(EffectProperty, value); }
        }

        #endregion

        #region Events

        private static void HandleEffectChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            object oldValue = e.OldValue;
            object newValue = e.NewValue;

            // Compares references; setting the same Effect instance again changes nothing.
            if (oldValue == newValue)
                return;

            Effect oldEffect = (Effect)e.OldValue;
            Effect newEffect = (Effect)e.NewValue;
            BindableObject current = BindableObject.GetCurrent(o);
            WpfEffect decorator = (WpfEffect)o;

            // Refreshes the presenter before the target lists and readiness are updated.
            decorator.UpdateEffect();
            // Keeps the current bindable object's Targets in step with the effect: the old effect
            // is removed and the new one added, so Targets follows the effect now assigned.
            if (oldEffect != null)
                current.Targets.Remove(oldEffect);
            if (newEffect != null)
                current.Targets.Add(newEffect);

            decorator.UpdateIsContentReady();
        }

        #endregion
	}
}
