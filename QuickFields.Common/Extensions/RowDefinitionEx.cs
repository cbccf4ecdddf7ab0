using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.Extensions
{
    /// <summary>
    /// A grid row that can be hidden: while Visible is false its height is 0, and its height comes
    /// back when it is shown again. Visible binds two-way by default (a pane toggle).
    /// </summary>
    public class RowDefinitionEx : RowDefinition
    {
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            "Visible", typeof(bool), typeof(RowDefinitionEx), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnVisibleChanged));

        private GridLength shownHeight = new GridLength(1, GridUnitType.Star);

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        private static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var row = (RowDefinitionEx)d;
            if ((bool)e.NewValue)
            {
                row.Height = row.shownHeight;
            }
            else
            {
                row.shownHeight = row.Height;
                row.Height = new GridLength(0);
            }
        }
    }
}
