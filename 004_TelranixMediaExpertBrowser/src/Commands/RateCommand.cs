/*
 * Applies a 0 to 5 rating from the command parameter to each selected media whose rating differs,
 * writing it through a writeback.
 */
using System;
using System.Windows;
using Telranix.MediaExpert.Browser.Indexing;


namespace Telranix.MediaExpert.Browser.Commands
{
    public class RateCommand : MediasCommand
    {
        #region Protected Methods

        protected override void OnExecute(object parameter)
        {
            // Convert.ToInt32 accepts strings such as "3" from XAML and returns 0 for null; values
            // outside 0..5 are ignored.
            var rating = Convert.ToInt32(parameter);

            if (rating < 0 || rating > 5)
                return;
            
            var selectedMedias = MediaView.SelectedItems;

            foreach (var elementInstance in selectedMedias)
            {
                if (elementInstance.Rating != rating)
                {
                    var writeback = elementInstance.CreateWriteback();
                    writeback.Rating = rating;
                    writeback.Complete();
                }
            }
        }

        #endregion
    }
}
