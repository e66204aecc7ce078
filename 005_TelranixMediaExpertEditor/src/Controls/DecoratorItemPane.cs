using System.Windows.Controls;
using System.Windows.Input;
using Telranix.MediaExpert.Editor.Commands;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// Shows the effect being edited (DecoratorContext.Decorator, through its data template) and
    /// ends its editing: Apply keeps the effect, Cancel removes it. The parent commands are those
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
            Content = Decorator;
            if (Decorator != null)
                Decorator.IsDelayed = isDelayed;
        }

        private void End(bool remove)
        {
            var decorator = Decorator;
            Decorator = null;
            Content = null;
            if (decorator == null)
                return;
            if (remove)
                decorator.RemoveDecorator();
            else
                decorator.IsDelayed = false;
            if (DecoratorContext.Current.Decorator == decorator)
                DecoratorContext.Current.Decorator = null;
        }
    }
}
