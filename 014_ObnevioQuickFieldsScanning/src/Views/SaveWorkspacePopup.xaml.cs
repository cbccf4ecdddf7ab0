/*
 * Popup view that creates its own SaveWorkspaceViewModel rather than receiving one, and makes it
 * the DataContext.
 */
using Obnevio.QuickFields.Scanning.ViewModels;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Controls;

namespace Obnevio.QuickFields.Scanning.Views
{
    /// <summary>
    /// Interaction logic for SaveWorkspacePopup.xaml
    /// </summary>
    public partial class SaveWorkspacePopup : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SaveWorkspacePopup()
        {
            // The view model is assigned before InitializeComponent, so the XAML bindings resolve
            // against it as soon as they are created.
            this.DataContext = new SaveWorkspaceViewModel();
            InitializeComponent();
        }
    }
}
