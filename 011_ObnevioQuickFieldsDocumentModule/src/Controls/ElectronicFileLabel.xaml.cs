/*
 * Shows the icon of a Document's electronic file and opens that file on command. Setting Document
 * extracts the file's icon into EDocImage, falling back to a resource image. OpenFileCommand
 * passes the file path to Process.Start. Errors on both paths go to HandleApplicationException
 * instead of propagating.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Models;
using Microsoft.Practices.Prism.Commands;
using Resources = Obnevio.QuickFields.DocumentModule.Resources;

namespace Obnevio.QuickFields.DocumentModule.Controls
{
    /// <summary>
    /// This <see cref="UserControl"/> displays an electronic document.
    /// </summary>
    public partial class ElectronicFileLabel : UserControl
    {
        public ElectronicFileLabel()
        {
            // InitializeComponent builds Content from XAML, so it must run before the cast below.
            // Only the content's data context is set to this control. Bindings inside it then see
            // Document and OpenFileCommand, while the control keeps the data context it inherits
            // from its parent.
            this.InitializeComponent();
            ((FrameworkElement)this.Content).DataContext = this;

            // The command has no CanExecute, so it is always enabled. A null Document or an empty
            // path simply does nothing. Any exception from Process.Start, such as for a file that
            // no longer exists, is reported rather than thrown.
            this.OpenFileCommand = new DelegateCommand(() =>
            {
                try
                {
                    if (this.Document != null && !string.IsNullOrEmpty(this.Document.ElectronicDocumentFile))
                    {
                        Process.Start(this.Document.ElectronicDocumentFile);
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleApplicationException();
                }
            });
        }

        /// <summary>
        /// This property represents the document whose electronic file will be displayed.
        /// </summary>
        public Document Document
        {
            get { return (Document)this.GetValue(DocumentProperty); }
            set { this.SetValue(DocumentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Document.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register("Document", typeof(Document), typeof(ElectronicFileLabel), new PropertyMetadata(null, new PropertyChangedCallback(OnDocumentChanged)));

        /// <summary>
        /// Command that opens a file using the system default behavior.
        /// </summary>
        public DelegateCommand OpenFileCommand { get; private set; }

        /// <summary>
        /// Runs only when the Document reference itself changes. Changing ElectronicDocumentFile on
        /// the same Document object does not refresh the icon.
        /// </summary>
        private static void OnDocumentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var thisObj = (ElectronicFileLabel)o;
            if (thisObj.Document != null && !string.IsNullOrEmpty(thisObj.Document.ElectronicDocumentFile))
            {
                try
                {
                    // The extracted icon is disposed at the end of the using block, after the
                    // image source has been built from its handle.
                    using (var icon = Obnevio.UI.FileIcon.ExtractIcon(thisObj.Document.ElectronicDocumentFile, true, Obnevio.QuickFields.DocumentModule.Resources.ElectronicDocumentImage))
                    {
                        thisObj.EDocImage.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        // Falls back to the resource image directly. A failure here is swallowed,
                        // so the exception reported is the original one.
                        thisObj.EDocImage.Source = Imaging.CreateBitmapSourceFromHIcon(Obnevio.QuickFields.DocumentModule.Resources.ElectronicDocumentImage.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                    catch { }
                    ex.HandleApplicationException();
                }
            }
            else
            {
                // With no document or no file path, the image is cleared.
                thisObj.EDocImage.Source = null;
            }
        }
    }
}
