using Obnevio.QuickFields.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Obnevio.QuickFields.DocumentModule.Behaviors
{
    /// <summary>
    /// Joins the views to <see cref="FocusCoordinator"/>. An element with an ID (and SharedIDs,
    /// comma separated) is registered as the target of those navigation IDs while it is loaded;
    /// with a Command it takes the focus only when the command can execute with the navigation ID
    /// (the view model decides, e.g. which value answers "Document.DefaultField"). An element with
    /// a ReadyKey reports the key ready while it is visible, through its ReadyCommand (a view model
    /// command that calls back once its part is ready) when it has one; the ReadyCommand also runs
    /// when a navigation asks for the key.
    /// </summary>
    public static class FocusTarget
    {
        public static readonly DependencyProperty IDProperty =
            DependencyProperty.RegisterAttached("ID", typeof(string), typeof(FocusTarget), new PropertyMetadata(null, OnTargetChanged));

        public static readonly DependencyProperty SharedIDsProperty =
            DependencyProperty.RegisterAttached("SharedIDs", typeof(string), typeof(FocusTarget), new PropertyMetadata(null, OnTargetChanged));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(FocusTarget), new PropertyMetadata(null));

        public static readonly DependencyProperty ReadyKeyProperty =
            DependencyProperty.RegisterAttached("ReadyKey", typeof(string), typeof(FocusTarget), new PropertyMetadata(null, OnReadyKeyChanged));

        public static readonly DependencyProperty ReadyCommandProperty =
            DependencyProperty.RegisterAttached("ReadyCommand", typeof(ICommand), typeof(FocusTarget), new PropertyMetadata(null));

        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusTarget), new PropertyMetadata(false, OnIsFocusedChanged));

        public static readonly DependencyProperty FocusOnRiseProperty =
            DependencyProperty.RegisterAttached("FocusOnRise", typeof(bool), typeof(FocusTarget), new PropertyMetadata(false, OnFocusOnRiseChanged));

        private static readonly DependencyProperty RegisteredProperty =
            DependencyProperty.RegisterAttached("Registered", typeof(List<KeyValuePair<string, Func<bool>>>), typeof(FocusTarget), new PropertyMetadata(null));

        private static readonly HashSet<FrameworkElement> readyElements = new HashSet<FrameworkElement>();

        static FocusTarget()
        {
            FocusCoordinator.KeyRequested += key =>
            {
                foreach (FrameworkElement element in readyElements.ToArray())
                {
                    element.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        if (GetReadyKey(element) == key)
                        {
                            Prepare(element);
                        }
                    }));
                }
            };
        }

        public static string GetID(DependencyObject d) { return (string)d.GetValue(IDProperty); }

        public static void SetID(DependencyObject d, string value) { d.SetValue(IDProperty, value); }

        public static string GetSharedIDs(DependencyObject d) { return (string)d.GetValue(SharedIDsProperty); }

        public static void SetSharedIDs(DependencyObject d, string value) { d.SetValue(SharedIDsProperty, value); }

        public static ICommand GetCommand(DependencyObject d) { return (ICommand)d.GetValue(CommandProperty); }

        public static void SetCommand(DependencyObject d, ICommand value) { d.SetValue(CommandProperty, value); }

        public static string GetReadyKey(DependencyObject d) { return (string)d.GetValue(ReadyKeyProperty); }

        public static void SetReadyKey(DependencyObject d, string value) { d.SetValue(ReadyKeyProperty, value); }

        public static ICommand GetReadyCommand(DependencyObject d) { return (ICommand)d.GetValue(ReadyCommandProperty); }

        public static void SetReadyCommand(DependencyObject d, ICommand value) { d.SetValue(ReadyCommandProperty, value); }

        public static bool GetIsFocused(DependencyObject d) { return (bool)d.GetValue(IsFocusedProperty); }

        public static void SetIsFocused(DependencyObject d, bool value) { d.SetValue(IsFocusedProperty, value); }

        public static bool GetFocusOnRise(DependencyObject d) { return (bool)d.GetValue(FocusOnRiseProperty); }

        public static void SetFocusOnRise(DependencyObject d, bool value) { d.SetValue(FocusOnRiseProperty, value); }

        /// <summary>
        /// The element takes the focus when the flag turns true, and only then: for a flag its
        /// command raises (false, then true) and nothing resets, which IsFocused would obey again
        /// each time the element shows (the fields tab chosen again).
        /// </summary>
        private static void OnFocusOnRiseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;
            if ((bool)e.NewValue)
            {
                element.Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action)(() => element.Focus()));
            }
        }

        /// <summary>
        /// While a view model's flag (a name box's PutFocusInEditBox) is true, the element takes the
        /// focus once the layout has shown it: when the flag turns true, and when the element is
        /// shown again (the flag may stay true, as a folder delete leaves it on the parent).
        /// </summary>
        private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;
            element.IsVisibleChanged -= FocusIfFlagged;
            element.IsVisibleChanged += FocusIfFlagged;
            FocusIfFlagged(element, e);
        }

        private static void FocusIfFlagged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            if (GetIsFocused(element))
            {
                element.Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action)(() => element.Focus()));
            }
        }

        private static void OnTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;
            element.Loaded -= Register;
            element.Loaded += Register;
            element.Unloaded -= Unregister;
            element.Unloaded += Unregister;
            if (element.IsLoaded)
            {
                Register(element, null);
            }
        }

        private static void Register(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            Unregister(element, e);
            var registered = new[] { GetID(element) }.Concat((GetSharedIDs(element) ?? string.Empty).Split(','))
                .Where(id => !string.IsNullOrEmpty(id))
                .Select(id => new KeyValuePair<string, Func<bool>>(id, () => element.Dispatcher.Invoke(() => TakeFocus(element, id))))
                .ToList();
            element.SetValue(RegisteredProperty, registered);
            foreach (var target in registered)
            {
                FocusCoordinator.RegisterTarget(target.Key, target.Value);
            }
        }

        private static void Unregister(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            var registered = (List<KeyValuePair<string, Func<bool>>>)element.GetValue(RegisteredProperty);
            element.ClearValue(RegisteredProperty);
            foreach (var target in registered ?? Enumerable.Empty<KeyValuePair<string, Func<bool>>>())
            {
                FocusCoordinator.UnregisterTarget(target.Key, target.Value);
            }
        }

        private static bool TakeFocus(FrameworkElement element, string id)
        {
            ICommand command = GetCommand(element);
            if (command != null)
            {
                if (!command.CanExecute(id))
                {
                    return false;
                }
                command.Execute(id);
            }
            // A control such as the date picker hands the focus on to a part of itself.
            return element.Focus() || element.IsKeyboardFocusWithin;
        }

        private static void OnReadyKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;
            if (!string.IsNullOrEmpty((string)e.OldValue))
            {
                FocusCoordinator.SetReady((string)e.OldValue, false);
            }
            element.IsVisibleChanged -= OnVisibleChanged;
            element.IsVisibleChanged += OnVisibleChanged;
            readyElements.Add(element);
            if (element.IsVisible)
            {
                Prepare(element);
            }
        }

        private static void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            if ((bool)e.NewValue)
            {
                Prepare(element);
            }
            else if (!string.IsNullOrEmpty(GetReadyKey(element)))
            {
                FocusCoordinator.SetReady(GetReadyKey(element), false);
            }
        }

        /// <summary>
        /// Reports the element's key ready once its ReadyCommand calls back, if the element still
        /// has that key and is visible then.
        /// </summary>
        private static void Prepare(FrameworkElement element)
        {
            string key = GetReadyKey(element);
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            Action ready = () =>
            {
                if (GetReadyKey(element) == key && element.IsVisible)
                {
                    FocusCoordinator.SetReady(key, true);
                }
            };
            ICommand command = GetReadyCommand(element);
            if (command != null)
            {
                command.Execute(ready);
            }
            else
            {
                ready();
            }
        }
    }
}
