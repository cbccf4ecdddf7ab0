/*
 * Start-page view that binds to an injected StartPageFromObnevioViewModel and validates it through
 * its ScanEngineViewModelBase type whenever the control is loaded.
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
    /// Interaction logic for StartPageFromObnevio.xaml
    /// </summary>
    public partial class StartPageFromObnevio : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"></param>
        public StartPageFromObnevio(StartPageFromObnevioViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The cast makes Validate bind to the member declared on or inherited by
            // ScanEngineViewModelBase, not to any same-named member the derived view model
            // declares; a null DataContext survives the cast and fails on the call instead.
            try
            {
                ((ScanEngineViewModelBase)(DataContext as StartPageFromObnevioViewModel)).Validate(null);
            }
            catch (Exception ex)
            {
                // Errors are routed to the shared application handler rather than escaping the
                // Loaded event.
                QuickFieldsExceptionExtensions.HandleApplicationException(ex);
            }
        }
    }
}
