using Obnevio.QuickFields.Controls;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Obnevio.QuickFields.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Obnevio.QuickFields.DocumentModule.Behaviors
{
    /// <summary>
    /// Drag and drop for a list or tree: an item whose view model is <see cref="IDraggable"/> is
    /// dragged with the data holding it under typeof(IDraggable) (it adds its own data when the drag
    /// starts), and a drop goes to the list's view model when it is <see cref="IDroppable"/>, at the
    /// index of the item under the mouse (-1 off the items).
    /// </summary>
    public static class ItemDragDrop
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ItemDragDrop), new PropertyMetadata(false, OnIsEnabledChanged));

        private static IDraggable pressedItem;
        private static Point pressedAt;

        static ItemDragDrop()
        {
            // A plain click leaves no drag armed for a later press elsewhere: any release of the
            // left button in a window forgets the pressed item.
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler((sender, e) => pressedItem = null), true);
        }

        public static bool GetIsEnabled(DependencyObject d) { return (bool)d.GetValue(IsEnabledProperty); }

        public static void SetIsEnabled(DependencyObject d, bool value) { d.SetValue(IsEnabledProperty, value); }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl items = (ItemsControl)d;
            if ((bool)e.NewValue)
            {
                items.AllowDrop = true;
                items.PreviewMouseLeftButtonDown += OnMouseDown;
                items.PreviewMouseMove += OnMouseMove;
                items.DragOver += OnDragOver;
                items.Drop += OnDrop;
            }
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing inside a text box (a folder being renamed) selects text, it does not drag.
            DependencyObject source = (DependencyObject)e.OriginalSource;
            pressedItem = source.GetParentOfType<TextBoxBase>() == null ? ItemAt(source) as IDraggable : null;
            pressedAt = e.GetPosition(null);
        }

        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            Vector moved = e.GetPosition(null) - pressedAt;
            if (pressedItem == null || e.LeftButton != MouseButtonState.Pressed ||
                Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            IDraggable item = pressedItem;
            pressedItem = null;
            DataObject data = new DataObject(typeof(IDraggable), item);
            item.OnDragStarted(data);
            if (DragDrop.DoDragDrop((DependencyObject)sender, data, DragDropEffects.Move) == DragDropEffects.None)
            {
                item.OnDragCancelled(data);
            }
            else
            {
                item.OnDragCompleted(data);
            }
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            IDroppable target = ((FrameworkElement)sender).DataContext as IDroppable;
            e.Effects = target != null && target.CanDrop(e.Data, DropIndex((ItemsControl)sender, e)) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            IDroppable target = ((FrameworkElement)sender).DataContext as IDroppable;
            int index = DropIndex((ItemsControl)sender, e);
            if (target != null && target.CanDrop(e.Data, index))
            {
                target.Drop(e.Data, index);
            }
            e.Handled = true;
        }

        private static object ItemAt(DependencyObject element)
        {
            return (ItemsControl.ContainerFromElement(null, element) as FrameworkElement)?.DataContext;
        }

        /// <summary>
        /// A list's drop index is the item's index. The folder tree's view model counts its nodes
        /// depth first from 1 (0 lies above the first repository) and takes folders only.
        /// </summary>
        private static int DropIndex(ItemsControl items, DragEventArgs e)
        {
            object item = ItemAt((DependencyObject)e.OriginalSource);
            if (items is TreeView)
            {
                if (!(e.Data.GetData(typeof(IDraggable)) is FolderViewModel))
                {
                    return -1;
                }
                var nodes = new List<FolderViewModel>();
                Flatten(items.Items.OfType<FolderViewModel>(), nodes);
                int node = nodes.IndexOf(item as FolderViewModel);
                return node < 0 ? -1 : node + 1;
            }
            return items.Items.IndexOf(item);
        }

        private static void Flatten(IEnumerable<FolderViewModel> folders, List<FolderViewModel> nodes)
        {
            foreach (FolderViewModel folder in folders)
            {
                nodes.Add(folder);
                Flatten(folder.Subfolders, nodes);
            }
        }
    }
}
