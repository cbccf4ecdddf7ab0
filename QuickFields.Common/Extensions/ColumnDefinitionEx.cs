using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.Extensions
{
    /// <summary>
    /// A grid column that can be hidden: while Visible is false its width is 0, and its width
    /// comes back when it is shown again. Visible binds two-way by default (a pane toggle).
    /// </summary>
    public class ColumnDefinitionEx : ColumnDefinition
    {
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            "Visible", typeof(bool), typeof(ColumnDefinitionEx), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnVisibleChanged));

        private GridLength shownWidth = new GridLength(1, GridUnitType.Star);

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        private static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var column = (ColumnDefinitionEx)d;
            if ((bool)e.NewValue)
            {
                column.Width = column.shownWidth;
            }
            else
            {
                column.shownWidth = column.Width;
                column.Width = new GridLength(0);
            }
        }
    }
}
