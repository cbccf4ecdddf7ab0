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
    }
}
