// Stand-in for Prism 5: Microsoft.Practices.Prism.Interactivity.PopupWindowAction, the action an
// InteractionRequestTrigger runs: it shows the notification in a window (WindowContent, with the notification as
// DataContext and handed to IInteractionRequestAware content or view model; else a plain message window with OK,
// and Cancel for a confirmation), modal or not, and runs the request's callback when the window closes.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Microsoft.Practices.Prism.Interactivity
{
    public class PopupWindowAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty WindowContentProperty =
            DependencyProperty.Register("WindowContent", typeof(FrameworkElement), typeof(PopupWindowAction), new PropertyMetadata(null));

        public static readonly DependencyProperty IsModalProperty =
            DependencyProperty.Register("IsModal", typeof(bool), typeof(PopupWindowAction), new PropertyMetadata(false));

        public static readonly DependencyProperty CenterOverAssociatedObjectProperty =
            DependencyProperty.Register("CenterOverAssociatedObject", typeof(bool), typeof(PopupWindowAction), new PropertyMetadata(false));

        public FrameworkElement WindowContent
        {
            get { return (FrameworkElement)GetValue(WindowContentProperty); }
            set { SetValue(WindowContentProperty, value); }
        }

        public bool IsModal
        {
            get { return (bool)GetValue(IsModalProperty); }
            set { SetValue(IsModalProperty, value); }
        }

        public bool CenterOverAssociatedObject
        {
            get { return (bool)GetValue(CenterOverAssociatedObjectProperty); }
            set { SetValue(CenterOverAssociatedObjectProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            InteractionRequestedEventArgs args = parameter as InteractionRequestedEventArgs;
            if (args == null)
            {
                return;
            }
            Window wrapperWindow = GetWindow(args.Context);
            Action callback = args.Callback;
            EventHandler handler = null;
            handler = (o, e) =>
            {
                wrapperWindow.Closed -= handler;
                wrapperWindow.Content = null;
                if (callback != null)
                {
                    callback();
                }
            };
            wrapperWindow.Closed += handler;

            if (CenterOverAssociatedObject && AssociatedObject != null)
            {
                SizeChangedEventHandler sizeHandler = null;
                sizeHandler = (o, e) =>
                {
                    wrapperWindow.SizeChanged -= sizeHandler;
                    FrameworkElement view = AssociatedObject;
                    Point position = view.PointToScreen(new Point(0, 0));
                    wrapperWindow.Top = position.Y + ((view.ActualHeight - wrapperWindow.ActualHeight) / 2);
                    wrapperWindow.Left = position.X + ((view.ActualWidth - wrapperWindow.ActualWidth) / 2);
                };
                wrapperWindow.SizeChanged += sizeHandler;
            }

            if (IsModal)
            {
                wrapperWindow.ShowDialog();
            }
            else
            {
                wrapperWindow.Show();
            }
        }

        protected Window GetWindow(INotification notification)
        {
            Window wrapperWindow;
            if (WindowContent != null)
            {
                wrapperWindow = CreateWindow();
                wrapperWindow.DataContext = notification;
                wrapperWindow.Title = notification.Title;
                PrepareContentForWindow(notification, wrapperWindow);
            }
            else
            {
                wrapperWindow = CreateDefaultWindow(notification);
            }
            if (AssociatedObject != null)
            {
                wrapperWindow.Owner = Window.GetWindow(AssociatedObject);
            }
            return wrapperWindow;
        }

        protected virtual void PrepareContentForWindow(INotification notification, Window wrapperWindow)
        {
            if (WindowContent == null)
            {
                return;
            }
            wrapperWindow.Content = WindowContent;
            Action<IInteractionRequestAware> setNotificationAndClose = aware =>
            {
                aware.Notification = notification;
                aware.FinishInteraction = () => wrapperWindow.Close();
            };
            IInteractionRequestAware awareView = WindowContent as IInteractionRequestAware;
            if (awareView != null)
            {
                setNotificationAndClose(awareView);
            }
            IInteractionRequestAware awareViewModel = WindowContent.DataContext as IInteractionRequestAware;
            if (awareViewModel != null && !ReferenceEquals(awareViewModel, awareView))
            {
                setNotificationAndClose(awareViewModel);
            }
        }

        protected virtual Window CreateWindow()
        {
            return new Window { SizeToContent = SizeToContent.WidthAndHeight };
        }

        /// <summary>The window shown without WindowContent: the content as text, OK, and Cancel for a confirmation.</summary>
        protected Window CreateDefaultWindow(INotification notification)
        {
            // Prism 5 shows its own default notification and confirmation window types here; this
            // stub builds a plain window in code instead, with only OK for a notification, and OK
            // and Cancel setting Confirmed for a confirmation.
            IConfirmation confirmation = notification as IConfirmation;
            Window window = new Window
            {
                Title = notification.Title,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                MinWidth = 300,
                DataContext = notification
            };
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new ContentControl { Content = notification.Content, Margin = new Thickness(0, 0, 0, 12) });
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button ok = new Button { Content = "OK", MinWidth = 75, IsDefault = true, Margin = new Thickness(0, 0, 6, 0) };
            ok.Click += (o, e) =>
            {
                if (confirmation != null)
                {
                    confirmation.Confirmed = true;
                }
                window.Close();
            };
            buttons.Children.Add(ok);
            if (confirmation != null)
            {
                Button cancel = new Button { Content = "Cancel", MinWidth = 75, IsCancel = true };
                cancel.Click += (o, e) =>
                {
                    confirmation.Confirmed = false;
                    window.Close();
                };
                buttons.Children.Add(cancel);
            }
            panel.Children.Add(buttons);
            window.Content = panel;
            return window;
        }
    }
}
