/*
 * Start-page view that binds to an injected StartPageFromScannerViewModel and runs its Validate
 * method, passing null, whenever the control is loaded.
 */
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Scanning.ViewModels;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.Scanning.Views
{
    /// <summary>
    /// Interaction logic for StartPageFromScanner.xaml
    /// </summary>
    public partial class StartPageFromScanner : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"></param>
        public StartPageFromScanner(StartPageFromScannerViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
            // Validation is hooked to Loaded, which WPF may raise more than once, so it can repeat
            // when the control is shown again.
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                (DataContext as StartPageFromScannerViewModel).Validate(null);
            }
            catch (Exception ex)
            {
                // A failed validation, or a DataContext that is not the expected view model, ends
                // up here instead of propagating out of the event.
                QuickFieldsExceptionExtensions.HandleApplicationException(ex);
            }
        }
    }
}
