using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.Commands
{
    /// <summary>
    /// Adds an effect (decorator) to the edited element, or to the element effects go to, and
    /// starts editing it (DecoratorContext.Decorator).
    /// </summary>
    public sealed class AddDecoratorCommand : EditorContextCommand
    {
        protected override bool CanExecuteOverride(object parameter)
        {
            return parameter is Parameter;
        }

        protected override void OnExecute(object parameter)
        {
            var p = (Parameter)parameter;
            var decorator = p.Decorator.DecoratedElement == null ? p.Decorator : p.Decorator.Clone();
            // An effect used before (then cancelled) still holds that element's picture: it takes the new one's.
            decorator.SetInput(null);
            var element = DecoratorContext.Current.EditedElement ?? DocumentHelper.GetEffectInsertElement(EditorContext.Document);
            CreateUndo(DisplayInfo.GetDisplayName(decorator));
            // Without a preview the effect is not rendered until it is applied.
            decorator.IsDelayed = p.OnlyCreateEffect;
            element.AddDecorator(decorator);
            DecoratorContext.Current.Decorator = decorator;
        }

        /// <summary>
        /// The effect to add, and whether to add it without rendering a preview.
        /// </summary>
        public sealed class Parameter
        {
            public Parameter(DecoratorBase decorator, bool onlyCreateEffect)
            {
                Decorator = decorator;
                OnlyCreateEffect = onlyCreateEffect;
            }

            public DecoratorBase Decorator { get; private set; }

            public bool OnlyCreateEffect { get; private set; }
        }
    }
}
