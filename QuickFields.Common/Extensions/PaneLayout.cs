using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommonServiceLocator;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Extensions
{
    /// <summary>
    /// Makes a grid column or row follow the pane layout in use (ILayoutService.CurrentLayout) under
    /// the name given here: its width or height from ColumnWidths or RowHeights and, when it can be
    /// hidden (ColumnDefinitionEx, RowDefinitionEx), its Visible from PaneVisibility. It applies once
    /// the view's bindings are set up and again each time a layout is loaded (ChangeLayoutEvent of
    /// the panes); a two-way Visible hands the visibility on to the view model's pane toggle.
    /// </summary>
    public static class PaneLayout
    {
        public static readonly DependencyProperty NameProperty = DependencyProperty.RegisterAttached(
            "Name", typeof(string), typeof(PaneLayout), new PropertyMetadata(OnNameChanged));

        public static string GetName(DependencyObject definition)
        {
            return (string)definition.GetValue(NameProperty);
        }

        public static void SetName(DependencyObject definition, string value)
        {
            definition.SetValue(NameProperty, value);
        }

        private static void OnNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var definition = (DefinitionBase)element;
            var layoutService = ServiceLocator.Current.GetInstance<ILayoutService>();
            Action apply = () => Apply(definition, (string)e.NewValue, layoutService.CurrentLayout);
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ChangeLayoutEvent>().Subscribe(args =>
            {
                if (args.ChangeType == LayoutChangeType.Panes)
                {
                    definition.Dispatcher.BeginInvoke(apply, DispatcherPriority.Loaded);
                }
            }, true);
            definition.Dispatcher.BeginInvoke(apply, DispatcherPriority.Loaded);
        }

        private static void Apply(DefinitionBase definition, string name, LayoutInformation layout)
        {
            bool isColumn = definition is ColumnDefinition;
            DependencyProperty visibleProperty = definition is ColumnDefinitionEx ? ColumnDefinitionEx.VisibleProperty
                : definition is RowDefinitionEx ? RowDefinitionEx.VisibleProperty : null;
            string size;
            bool visible;
            if ((isColumn ? layout.ColumnWidths : layout.RowHeights).TryGetValue(name, out size))
            {
                // Shown to take the size, so that it keeps it while hidden below.
                if (visibleProperty != null)
                {
                    definition.SetCurrentValue(visibleProperty, true);
                }
                definition.SetValue(isColumn ? ColumnDefinition.WidthProperty : RowDefinition.HeightProperty,
                    new GridLengthConverter().ConvertFromInvariantString(size));
            }
            if (visibleProperty != null && layout.PaneVisibility.TryGetValue(name, out visible))
            {
                definition.SetCurrentValue(visibleProperty, visible);
            }
        }
    }
}
