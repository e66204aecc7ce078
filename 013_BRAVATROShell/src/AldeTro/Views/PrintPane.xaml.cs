/*
 * Code-behind for the print pane. It shows the paper-ordering button only when the feature setting
 * allows it, runs the print command after a trial check, and opens a web search for the current
 * paper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telranix.AldeTro.DesignSurface.Commands;
using BRAVATRO.Shell.AldeTro.ViewModels;
using System.Diagnostics;

namespace BRAVATRO.Shell.AldeTro.Views
{
    /// <summary>
    /// Логика взаимодействия для PrintPane.xaml
    /// </summary>
    public partial class PrintPane : UserControl
    {
        public PrintPane()
        {
            this.InitializeComponent();
            // Visibility is decided once, when the pane is built.
            OrderPaper.Visibility = AppFeatures.Current.IsBuyPaperButtonVisible ? Visibility.Visible : Visibility.Collapsed;
        }
        
        private void RB_FileTools_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            // Printing runs only when ApplyOrRegister returns true, and the clicked button is the
            // command target.
            if (TrialFeatures.Current.CreatePrint.ApplyOrRegister())
                SceneCommands.Print.Execute(null, sender as IInputElement);
        }

        private void OrderPaper_Click(object sender, RoutedEventArgs e)
        {
            // DataContext is cast to MainPaneViewModel. A null reference is sent as an empty
            // search term; otherwise the reference is URL-escaped so spaces or ampersands stay
            // inside the query value.
            string reference = ((MainPaneViewModel)DataContext).Settings.CurrentPaper.Reference;
            Process.Start("http://www.paper-shop.example/liste_produits.cfm?texte_recherche=" + (reference == null ? string.Empty : Uri.EscapeDataString(reference)));
        }
    }
}
