namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.Controls;

using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for TokenSelector.xaml
/// </summary>
public partial class TokenSelector : UserControl
{
    public TokenSelector()
    {
        this.InitializeComponent();
    }


    void TokenList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // Any selection change hides the picker, including one set from code or a cleared
        // selection.
        this.Visibility = System.Windows.Visibility.Collapsed;
        // The chosen token is let go once SelectTokenCommand (the XAML trigger, which runs after this
        // handler) has had it, so choosing the same token again is a change too; clearing runs this
        // handler and the trigger once more, with no token, which inserts nothing.
        this.Dispatcher.BeginInvoke(new System.Action(() => this.TokenList.SelectedIndex = -1));
    }
}
