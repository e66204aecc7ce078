/*
 * Runs a serial-number dialog. On load it reads licence status from SnapMapping, shows the
 * remaining trial days, and swaps Trial for Close when no days remain. Continue passes the typed
 * serial to AddSerial. A zero result calls ActivProd and locks the input; any other result shows
 * the invalid markers so the user can retry. Trial and OK close with true, Close with false, and
 * Buy opens the configured purchase link.
 */
using System.Windows;
using BRAVATRO.Shell.Properties;
using SnapImport;

namespace BRAVATRO.Shell.Controls
{
    /// <summary>
    /// Interaction logic for SerialNumberDialog.xaml
    /// </summary>
    public partial class SerialNumberDialog
    {
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public SerialNumberDialog()
        {
            InitializeComponent();
            
            // Pointing DataContext at the dialog lets XAML bindings resolve against its own
            // members.
            DataContext = this;

            Loaded += SerialNumberDialog_Loaded;
        }
        #endregion

        #region Private Methods
        void SerialNumberDialog_Loaded(object sender, RoutedEventArgs e)
        {
            SNInfo sni = SnapMapping.GetSNI();

            // A nonzero SNError forces the count to 0, so an error with 12 days reported still
            // shows 0 and offers only Close.
            uint DaysLeft = (sni.SNError == 0) ? sni.DaysLeft : 0;
            DaysLeftTextBlock.Text = string.Format(Properties.Resources.SerialNumberDlg_DaysLeft, DaysLeft);
            if(DaysLeft == 0) 
            {
                TrialButton.Visibility = System.Windows.Visibility.Hidden;
                CloseButton.Visibility = System.Windows.Visibility.Visible;
            }

            // With no purchase link Buy stays disabled; BuyButton_Click also rechecks before
            // starting a process.
            if (string.IsNullOrEmpty(AppFeatures.Current.PurchaseLink))
            {
                BuyButton.IsEnabled = false;
            }
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // Only a return of 0 counts as accepted; every other code takes the else branch.
            int iResult = SnapMapping.AddSerial(SerialNumberTextBox.Text);
            if (iResult == 0)
            {
                SnapMapping.ActivProd();

                // Locking the box and Continue stops a second serial being submitted after
                // acceptance.
                SerialNumberTextBox.IsEnabled = false;
                ContinueButton.IsEnabled = false;

                TickImage.Visibility = Visibility.Visible;
                CrossImage.Visibility = Visibility.Hidden;

                ValidTextBlock.Visibility = Visibility.Visible;
                InvalidTextBlock.Visibility = Visibility.Hidden;
 
                OkButton.Visibility = Visibility.Visible;
                // Collapsed removes Trial and Buy from layout, leaving OK as the way out.
                TrialButton.Visibility = Visibility.Collapsed;
                BuyButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                TickImage.Visibility = Visibility.Hidden;
                CrossImage.Visibility = Visibility.Visible;

                ValidTextBlock.Visibility = Visibility.Hidden;
                InvalidTextBlock.Visibility = Visibility.Visible;
            }
        }
        private void TrialButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a dialog opened with ShowDialog closes it and returns this
            // value to the caller.
            DialogResult = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void BuyButton_Click(object sender, RoutedEventArgs e)
        {
            if(!string.IsNullOrEmpty(AppFeatures.Current.PurchaseLink))
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(AppFeatures.Current.PurchaseLink));
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        #endregion
    }
}
