/*
 * Code-behind that only loads this prompt's XAML through InitializeComponent.
 */
namespace Obnevio.QuickFields.Views
{
    public partial class ConfirmationPromptView : PromptView
    {
        public ConfirmationPromptView()
        {
            InitializeComponent();
        }
    }
}
