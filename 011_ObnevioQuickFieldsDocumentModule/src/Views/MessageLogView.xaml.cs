using System.Windows;
using System.Windows.Controls;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Utilities;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    /// <summary>
    /// The message log view.
    /// </summary>
    public partial class MessageLogView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageLogView"/> class.
        /// </summary>
        public MessageLogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageLogView"/> class.
        /// </summary>
        /// <param name="viewModel">The ViewModel.</param>
        public MessageLogView(MessageLogViewModel viewModel) : this()
        {
            // The view model is assigned after InitializeComponent so bindings declared in XAML
            // resolve against it; the parameterless constructor leaves DataContext to be inherited
            // or set by the caller.
            this.DataContext = viewModel;
            // Ctrl+F's pulse of ShowFilter opens the filter; the toggle keeps it open.
            viewModel.PropertyChanged += (s, e) => { if (e.PropertyName == "ShowFilter" && viewModel.ShowFilter) FilterToggle.IsChecked = true; };
        }
    }
}
