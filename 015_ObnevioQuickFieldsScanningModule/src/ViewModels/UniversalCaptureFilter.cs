using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Mvvm;

namespace Obnevio.QuickFields.ScanningModule.ViewModels
{
    /// <summary>
    /// Holds a universal capture filter
    /// </summary>
    public class UniversalCaptureFilter : BindableBase
    {
        /// <summary>
        /// The name of the filter
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The extensions of the filter
        /// </summary>
        public string Extensions { get; set; }
        /// <summary>
        /// Creates instance of UniversalCaptureFilter
        /// </summary>
        /// <param name="name">The name of the filter</param>
        /// <param name="extensions">The extensions of the filter</param>
        public UniversalCaptureFilter(string name, string extensions)
        {
            // Name and Extensions are plain auto-properties, so later changes to them raise no
            // PropertyChanged even though the class derives from BindableBase.
            this.Name = name;
            this.Extensions = extensions;
        }
    }
}
