/*
 * Attaches to a ScrollViewer and, while its data context is a MessageLogViewModel, listens for
 * that view model's RequestViewItem event. On each request it walks the generated containers of
 * nested ItemsControls to find the visual for the requested item. A batch is found at the top
 * level, a document log one level down, and a log message two levels down. It then scrolls to the
 * bottom, forces a layout pass and brings the target into view. Batch and document headers are
 * also flashed with a background brush whose opacity fades from 1 to 0.
 */
using Obnevio.QuickFields.Controls;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Microsoft.Practices.Prism;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Interactivity;

namespace Obnevio.QuickFields.DocumentModule.Behaviors
{
    /// <summary>
    /// This behavior adds auto scrolling support to a <see cref="ScrollViewer"/>, and highlights the row that was scrolled to.
    /// </summary>
    public class MessageLogAutoScroll : Behavior<ScrollViewer>
    {
        #region Fields

        /// <summary>
        /// Dependency property behind AutoScrollLogMessages, so it can be set by binding in XAML.
        /// With no default given in the metadata it starts as false, and changes are routed to
        /// OnEnabledChanged.
        /// </summary>
        public static readonly DependencyProperty AutoScrollLogMessagesProperty =
            DependencyProperty.Register("AutoScrollLogMessages", typeof(bool), typeof(MessageLogAutoScroll), new PropertyMetadata(new PropertyChangedCallback(OnEnabledChanged)));
        #endregion Fields

        public MessageLogAutoScroll()
        {
            // A pale blue highlight that fades out over one second. Both are plain CLR properties,
            // so XAML can set them but cannot bind them.
            this.HighlightColor = Color.FromRgb(221, 240, 248);
            this.HighlightDuration = 1.0;
        }

        #region Properties

        public bool AutoScrollLogMessages
        {
            get { return (bool)GetValue(AutoScrollLogMessagesProperty); }
            set { SetValue(AutoScrollLogMessagesProperty, value); }
        }

        /// <summary>
        /// Highlight color applied to item that was just scrolled to.
        /// </summary>
        public Color HighlightColor { get; set; }

        /// <summary>
        /// Amount of time to display the highlight.
        /// </summary>
        public double HighlightDuration { get; set; }

        #endregion Properties

        #region Overrides

        /// <summary>
        /// The view model is only reached through DataContextChanged, so RequestViewItem is hooked
        /// when the ScrollViewer's data context changes after attachment.
        /// </summary>
        protected override void OnAttached()
        {
            this.AssociatedObject.DataContextChanged += this.ScrollViewer_DataContextChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.DataContextChanged -= this.ScrollViewer_DataContextChanged;
        }

        /// <summary>
        /// Moves the RequestViewItem handler from the old view model to the new one. If either side
        /// is null or not a MessageLogViewModel, that side is skipped, so the behavior stays
        /// subscribed to at most the current log view model.
        /// </summary>
        private void ScrollViewer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = this.AssociatedObject;

            if (e.OldValue is MessageLogViewModel)
            {
                ((MessageLogViewModel)e.OldValue).RequestViewItem -= this.DataContext_RequestViewItem;
            }

            if (e.NewValue is MessageLogViewModel)
            {
                ((MessageLogViewModel)scrollViewer.DataContext).RequestViewItem += this.DataContext_RequestViewItem;
            }
        }

        /// <summary>
        /// The sender is ignored; the runtime type of itemToView decides how deep the search goes.
        /// Each search ends with ContainerFromItem, which yields null for items that have no
        /// generated container, so nothing happens for them.
        /// </summary>
        private void DataContext_RequestViewItem(object sender, object itemToView)
        {
            var scrollViewer = this.AssociatedObject;

            // Scroll the corresponding item into view.
            var itemsControl = scrollViewer.GetChildOfType<ItemsControl>(true);

            // An empty log does nothing.
            if (itemsControl.Items.Count > 0)
            {
                if (itemToView is BatchLogViewModel)
                {
                    // We can assume this is a batch log.
                    var presenter = itemsControl.ItemContainerGenerator.ContainerFromItem((BatchLogViewModel)itemToView) as ContentPresenter;
                    if (presenter != null)
                    {
                        var expander = presenter.GetChildOfType<Expander>(true);
                        if (expander != null)
                        {
                            // The Grid that GetChildOfType finds under the expander is what gets
                            // scrolled to and highlighted. If any step of the chain is missing,
                            // the request is dropped silently.
                            var headerGrid = expander.GetChildOfType<Grid>(true);
                            if (headerGrid != null)
                            {
                                // Jumping to the bottom first, then calling UpdateLayout so the
                                // new offset is applied, means BringIntoView scrolls upward to the
                                // target. The target therefore tends to land near the top of the
                                // viewport rather than wherever the minimal scroll would leave it.
                                scrollViewer.ScrollToBottom();
                                scrollViewer.UpdateLayout();
                                headerGrid.BringIntoView();
                                this.HighlightElement(headerGrid);
                            }
                        }
                    }
                }
                else
                {
                    // Each top-level container holds an inner ItemsControl of document logs, so
                    // non-batch items are searched batch by batch.
                    for (int i = 0; i < itemsControl.Items.Count; i++)
                    {
                        var presenter = itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                        var presenterItemsControl = presenter != null ? presenter.GetChildOfType<ItemsControl>(true) : null;

                        // Membership is checked before asking for a container, so only the batch
                        // that owns the document is searched further.
                        if (itemToView is DocumentLogViewModel && presenterItemsControl != null)
                        {
                            // We can assume this is a document log.
                            if (presenterItemsControl.Items.Contains((DocumentLogViewModel)itemToView))
                            {
                                var subPresenter = presenterItemsControl.ItemContainerGenerator.ContainerFromItem((DocumentLogViewModel)itemToView) as ContentPresenter;
                                if (subPresenter != null)
                                {
                                    var expander = subPresenter.GetChildOfType<Expander>(true);
                                    if (expander != null)
                                    {
                                        var headerGrid = expander.GetChildOfType<Grid>(true);
                                        if (headerGrid != null)
                                        {
                                            scrollViewer.ScrollToBottom();
                                            scrollViewer.UpdateLayout();
                                            headerGrid.BringIntoView();
                                            this.HighlightElement(headerGrid);
                                        }
                                    }

                                    // Returning here ends the search once the owning batch's
                                    // container was found, even if no expander or header Grid
                                    // turned up.
                                    return;
                                }
                            }
                        }
                        else if (presenterItemsControl != null)
                        {
                            // Must be the message log.
                            for (int j = 0; j < presenterItemsControl.Items.Count; j++)
                            {
                                // Third level: every document container in every batch is scanned
                                // for the message. Types other than LogMessageViewModel reach this
                                // loop but match nothing.
                                var subPresenter = presenterItemsControl.ItemContainerGenerator.ContainerFromIndex(j) as ContentPresenter;
                                if (subPresenter != null)
                                {
                                    var messagesItemsControl = subPresenter.GetChildOfType<ItemsControl>(true);

                                    if (itemToView is LogMessageViewModel)
                                    {
                                        // We can assume this is a message log.
                                        if (messagesItemsControl.Items.Contains((LogMessageViewModel)itemToView))
                                        {
                                            var logGrid = messagesItemsControl.ItemContainerGenerator.ContainerFromItem((LogMessageViewModel)itemToView) as ContentPresenter;
                                            if (logGrid != null)
                                            {
                                                // Messages are only brought into view, not
                                                // highlighted. The container found is a
                                                // ContentPresenter, and HighlightElement accepts
                                                // only a Panel.
                                                scrollViewer.ScrollToBottom();
                                                scrollViewer.UpdateLayout();
                                                logGrid.BringIntoView();
                                            }

                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion Overrides

        /// <summary>
        /// Any running opacity animation on the current brush is removed, because BeginAnimation
        /// with null clears it. The background is then replaced with a new HighlightColor brush
        /// animated from opacity 1 to 0 over HighlightDuration seconds. For example, with 1.0 the
        /// highlight fades over one second. DoubleAnimation's default fill behavior holds the end
        /// value, so the brush then stays fully transparent.
        /// </summary>
        private void HighlightElement(Panel panel)
        {
            Duration dur = new Duration(TimeSpan.FromSeconds(this.HighlightDuration));
            DoubleAnimation da = new DoubleAnimation(1, 0, dur);

            if (panel.Background != null && panel.Background.HasAnimatedProperties)
            {
                panel.Background.BeginAnimation(Brush.OpacityProperty, null);
            }
            panel.Background = new SolidColorBrush(this.HighlightColor);
            panel.Background.BeginAnimation(Brush.OpacityProperty, da);
        }

        /// <summary>
        /// Returns transparent black when there is no background, or the color of a
        /// SolidColorBrush. Any other brush type throws NotSupportedException.
        /// </summary>
        private static Color GetDefaultBackgroundColor(Panel panel)
        {
            if (panel.Background == null)
            {
                return Color.FromArgb(0, 0, 0, 0);
            }
            else
            {
                var solidColorBrush = panel.Background as SolidColorBrush;
                if (solidColorBrush != null)
                {
                    return solidColorBrush.Color;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }

        private static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
