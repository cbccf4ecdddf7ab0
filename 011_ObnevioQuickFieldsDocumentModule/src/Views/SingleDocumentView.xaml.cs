using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obnevio.QuickFields.DocumentModule.ViewModels;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    /// <summary>
    /// The single document view shows a document's pages, text, and thumbnail selector.
    /// </summary>
    public partial class SingleDocumentView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleDocumentView"/> class.
        /// </summary>
        /// <param name="viewModel">The ViewModel to display.</param>
        public SingleDocumentView(SingleDocumentViewModel viewModel)
        {
            this.InitializeComponent();
            // The handler is attached before DataContext is set, so a toggle raised during binding
            // still reaches ZoomControl.
            viewModel.ToggleZoomVisibility += viewModel_ToggleZoomVisibility;
            this.DataContext = viewModel;
        }

        void viewModel_ToggleZoomVisibility(object sender, bool isEnabled)
        {
            // Disables rather than hides the zoom controls, so the layout keeps its size.
            ZoomControl.IsEnabled = isEnabled;
        }

        private void PageNumber_KeyDown(object sender, KeyEventArgs e)
        {
            // The view model takes the key and the typed text; Return goes to that page.
            ((SingleDocumentViewModel)DataContext).EnterPageNumberCommand.Execute(new object[] { e.Key, ((TextBox)sender).Text });
        }
    }
}
