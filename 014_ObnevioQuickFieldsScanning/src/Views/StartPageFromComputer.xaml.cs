/*
 * Start-page view that binds to an injected StartPageFromComputerViewModel and runs its validation
 * each time the control is loaded into the visual tree.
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
    /// Interaction logic for StartPageFromComputer.xaml
    /// </summary>
    public partial class StartPageFromComputer : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"></param>
        public StartPageFromComputer(StartPageFromComputerViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
            // Validation waits for Loaded rather than running in the constructor, and WPF can
            // raise Loaded again whenever the control is re-attached.
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                (DataContext as StartPageFromComputerViewModel).Validate(null);
            }
            catch (Exception ex)
            {
                // Any exception from validation, including the NullReferenceException raised when
                // DataContext is not the expected type, is handed to the application handler
                // instead of escaping the event.
                QuickFieldsExceptionExtensions.HandleApplicationException(ex);
            }
        }
    }
}
