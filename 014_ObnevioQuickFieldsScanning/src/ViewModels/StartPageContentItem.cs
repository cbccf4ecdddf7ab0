/*
 * Immutable start page tile made of a display name, a resource key and a navigation target. Image
 * looks the key up in the application resources on every read. It returns null when the resource
 * is not a BitmapImage, or when the lookup throws and the exception has been handled.
 */
using Obnevio.QuickFields.ExceptionHandling;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
namespace Obnevio.QuickFields.Scanning.ViewModels
{
    public class StartPageContentItem
    {
        public string Name { get; private set; }
        public string ImageSource { get; private set; }
        public BitmapSource Image { 
            get 
            {
                try
                {
                    return Application.Current.FindResource(ImageSource) as BitmapImage;
                }
                catch (Exception ex)
                {
                    ex.HandleApplicationException();
                }
                return null;
            } 
        }
        public string Navigation { get; private set; }

        public StartPageContentItem(string name, string imageSource, string navigation)
        {
            this.Name = name;
            this.ImageSource = imageSource;
            this.Navigation = navigation;
        }
    }
}
