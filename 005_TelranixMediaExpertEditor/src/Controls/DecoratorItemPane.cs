using System.Windows.Controls;
using System.Windows.Input;
using Telranix.MediaExpert.Editor.Commands;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;

namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// Shows the effect being edited (DecoratorContext.Decorator): its properties through a
    /// PropertyContext (editors by template key, Themes/EditorResources.xaml) and its adorners on the
    /// decorated element; and ends its editing: Apply keeps the effect, Cancel removes it. The parent commands are those
    /// of the toolbox hosting the pane.
    /// </summary>
    public sealed class DecoratorItemPane : ContentControl
    {
        public DecoratorItemPane()
        {
            ApplyCommand = new RelayCommand(o => End(false));
            CancelCommand = new RelayCommand(o => End(true));
        }

        public DecoratorBase Decorator { get; private set; }

        public ICommand ApplyCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand ParentApplyCommand { get; set; }

        public ICommand ParentCancelCommand { get; set; }

        /// <summary>
        /// Takes the decorator being edited; with isDelayed it waits to be rendered until applied.
        /// </summary>
        public void Activate(bool isDelayed)
        {
            Decorator = DecoratorContext.Current.Decorator;
            Content = null;
            if (Decorator == null)
                return;
            Decorator.IsDelayed = isDelayed;
            var propertyContext = new PropertyContext();
            propertyContext.BindElement(Decorator, PropertyValueSource.Object);
            Content = propertyContext;
            var element = Decorator.DecoratedElement;
            if (element != null && element.Output != null)
                AdornerBinding.Activate(Decorator, element.Output);
        }

        private void End(bool remove)
        {
            var decorator = Decorator;
            var propertyContext = Content as PropertyContext;
            Decorator = null;
            Content = null;
            if (propertyContext != null)
                propertyContext.UnbindElement(decorator);
            if (decorator == null)
                return;
            AdornerBinding.Desactivate(decorator);
            if (remove)
                decorator.RemoveDecorator();
            else
                decorator.IsDelayed = false;
            if (DecoratorContext.Current.Decorator == decorator)
                DecoratorContext.Current.Decorator = null;
        }
    }
}
