using Microsoft.Practices.Prism.Regions;
using Obnevio.QuickFields.Controls;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Microsoft.Practices.Prism;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    /// <summary>
    /// Interaction logic for DocumentFieldsView.xaml
    /// </summary>
    public partial class DocumentFieldsView : UserControl
    {
        public DocumentFieldsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model is set as DataContext before the region context is read, because the
        /// handler and the initial assignment both cast DataContext to reach SharedInfo.
        /// </summary>
        public DocumentFieldsView(DocumentFieldsViewModel viewModel) : this()
        {
            this.DataContext = viewModel;

            ObservableObject<object> context = (ObservableObject<object>)RegionContext.GetObservableContext(this);
            // Subscribing keeps SharedInfo in step with later region context changes; the line
            // after it copies the value already present at construction.
            context.PropertyChanged += RegionContext_PropertyChanged;
            ((DocumentFieldsViewModel)DataContext).SharedInfo = (SharedMetadataConnectionInfo)context.Value;
        }

        private void RegionContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the context Value carries new shared info; other property
            // notifications are ignored.
            if (e.PropertyName == "Value")
            {
                ObservableObject<object> context = (ObservableObject<object>)sender;
                ((DocumentFieldsViewModel)DataContext).SharedInfo = (SharedMetadataConnectionInfo)context.Value;
            }
        }

        /// <summary>
        /// A value's editor got or lost the focus (the value zooms the page to its field).
        /// </summary>
        private void Editor_FocusChanged(object sender, RoutedEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is FieldValueViewModel value)
            {
                value.EditControlHasFocus = e.RoutedEvent == GotFocusEvent;
            }
        }

        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // Avoid the key bindings getting pushed aside by other state changes on the editor (e.g. highlighting of items)
            ((ComboBox)sender).InputBindings.Clear();
        }

        /// <summary>
        /// Restores the key bindings cleared when the drop-down opened. The commands come from the
        /// FieldValueViewModel on the Popup's DataContext, so the ComboBox template must contain a
        /// Popup.
        /// </summary>
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            //Supports the ability to use space bar, enter and shift key to select
            FieldValueViewModel viewModel = (FieldValueViewModel)((ComboBox)(sender)).GetChildOfType<Popup>(true).DataContext;
            ((ComboBox)(sender)).InputBindings.Add(new KeyBinding(viewModel.OpenDropDownCommand, new KeyGesture(Key.Space)));
            ((ComboBox)(sender)).InputBindings.Add(new KeyBinding(viewModel.MoveFocusToNextFieldValueCommand, new KeyGesture(Key.Return)));
            ((ComboBox)(sender)).InputBindings.Add(new KeyBinding(viewModel.MoveFocusToPreviousFieldValueCommand, new KeyGesture(Key.Return, ModifierKeys.Shift)));
        }
    }
}
