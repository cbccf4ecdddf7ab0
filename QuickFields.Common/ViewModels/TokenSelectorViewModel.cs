using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Mvvm;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// The token picker of a path box: the tokens it lists, choosing one (SelectTokenCommand), the
    /// full token dialog (OpenTokenDialogCommand) and, where fields can be tokens, the field chooser.
    /// </summary>
    public class TokenSelectorViewModel : BindableBase
    {
        private bool isOpen;

        public TokenSelectorViewModel(IEnumerable tokens, ICommand openFieldSelectorCommand)
        {
            Tokens = new ObservableCollection<object>((tokens ?? new object[0]).Cast<object>());
            OpenFieldSelectorCommand = openFieldSelectorCommand;
        }

        public ObservableCollection<object> Tokens { get; private set; }

        public ICommand SelectTokenCommand { get; set; }

        public ICommand OpenTokenDialogCommand { get; set; }

        public ICommand OpenFieldSelectorCommand { get; private set; }

        /// <summary>
        /// Whether the picker is shown.
        /// </summary>
        public bool IsOpen
        {
            get { return isOpen; }
            set { SetProperty(ref isOpen, value); }
        }
    }
}
