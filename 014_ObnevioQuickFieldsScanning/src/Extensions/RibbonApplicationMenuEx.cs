/*
 * Turns the ribbon's application menu into a plain clickable label that never shows its drop-down.
 * On Loaded it replaces the menu button's visual content with white text taken from the menu's
 * Label and adjusts alignment in the surrounding ribbon visuals. Each time the drop-down opens it
 * is closed at once and ApplicationMenuClicked is raised, so subscribers show their own UI in its
 * place. The popup's own toggle button gets the same text through a one-shot Opened handler.
 */
using Obnevio.QuickFields.Controls;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Extensions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Windows.Media;

namespace Obnevio.QuickFields.Scanning.Extensions
{
    public class RibbonApplicationMenuEx : RibbonApplicationMenu
    {
        /// <summary>
        /// Raised instead of showing the drop-down, with the menu as sender.
        /// </summary>
        public event EventHandler ApplicationMenuClicked;

        public RibbonApplicationMenuEx()
            : base()
        {
            this.Loaded += RibbonApplicationMenuEx_Loaded;
            this.DropDownOpened += RibbonApplicationMenuEx_DropDownOpened;
        }

        #region Event methods

        private void RibbonApplicationMenuEx_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reaches into the template by child index, so a different ribbon template makes
                // these casts throw; the catch passes that to the application's handler.
                this.ReplaceRibbonApplicationMenuButtonContent(this);

                DependencyObject parent = VisualTreeHelper.GetParent(this);
                ((FrameworkElement)parent).VerticalAlignment = VerticalAlignment.Center;
                // Searches the grandparent's descendants for elements named PART_OuterBorder and
                // top-aligns the first ContentPresenter inside each.
                var o = VisualTreeHelper.GetParent(parent).GetChildrenWithName("PART_OuterBorder", true);
                foreach (var pom in o)
                {
                    var pomPresenter = pom.GetChildOfType<ContentPresenter>(true);
                    pomPresenter.VerticalAlignment = VerticalAlignment.Top;
                }

            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void RibbonApplicationMenuEx_DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                // Closing the drop-down first means the menu only acts as a button that fires the
                // event.
                this.IsDropDownOpen = false;
                if (ApplicationMenuClicked != null)
                {
                    ApplicationMenuClicked(this, e);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }
        #endregion

        private void ReplaceRibbonApplicationMenuButtonContent(RibbonApplicationMenu menu)
        {
            Grid grid = (Grid)VisualTreeHelper.GetChild(menu, 0);
            RibbonToggleButton toggleButton = (RibbonToggleButton)grid.Children[0];
            ReplaceRibbonToggleButtonContent(toggleButton, menu.Label);
            // The popup's content is built only when it first opens, so its toggle button can't be
            // reached yet and is patched from the Opened handler.
            Popup popup = (Popup)grid.Children[2];
            EventHandler popupOpenedHandler = null;
            popupOpenedHandler = (object sender, EventArgs e) =>
            {
                Canvas canvas = (Canvas)((Grid)((Decorator)popup.Child).Child).Children[1];
                RibbonToggleButton togglebutton = (RibbonToggleButton)canvas.Children[0];
                ReplaceRibbonToggleButtonContent(togglebutton, menu.Label);

                // Remove itself from the popup's Opened event, as now we have replaced the content,
                // there's no need to do this again when re-opened.
                popup.Opened -= popupOpenedHandler;
            };

            popup.Opened += popupOpenedHandler;
        }

        /// <summary>
        /// Expects the toggle button's template root to be a Grid whose second child is a Border
        /// and whose third is a StackPanel; other layouts throw on the casts.
        /// </summary>
        private void ReplaceRibbonToggleButtonContent(RibbonToggleButton toggleButton, string text)
        {
            Grid grid = (Grid)VisualTreeHelper.GetChild(toggleButton, 0);
            Border border = (Border)grid.Children[1];
            // Halving the border's opacity dims the button background behind the new text.
            border.Opacity = 0.5;
            StackPanel p = (StackPanel)grid.Children[2];
            UIElementCollection c = p.Children;

            c.RemoveRange(0, c.Count); // Remove all the exsisting content first
            TextBlock textBlock = new TextBlock(new Run(text));
            textBlock.Foreground = System.Windows.Media.Brushes.White;
            c.Add(textBlock);
        }
    }
}
