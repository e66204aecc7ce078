using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Telranix.Core.Services;

namespace Telranix.Core.ViewModels
{
    /// <summary>
    /// Base class of view models: raises PropertyChanged by name or by property expression.
    /// </summary>
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public static class ViewModelExtensions
    {
        /// <summary>
        /// Raises PropertyChanged for the property that the expression reads, e.g. c => c.IsVisible.
        /// </summary>
        public static void RaisePropertyChanged<T>(this T viewModel, Expression<Func<T, object>> property) where T : ViewModel
        {
            viewModel.OnPropertyChanged(PropertySupport.ExtractPropertyName(property));
        }
    }
}
