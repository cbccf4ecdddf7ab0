using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Reflection;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    public class StartPageAboutViewModel : BindableBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StartPageAboutViewModel"/> class.
        /// </summary>
        public StartPageAboutViewModel()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            object[] attr = asm.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
            object[] infoAttr = asm.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
            string releaseId = string.Empty;
            if (infoAttr.Length > 0) { releaseId = ((AssemblyInformationalVersionAttribute)infoAttr[0]).InformationalVersion; }
            if (attr.Length > 0)
            {
                this.Version = string.Format("{0} {1}", ((AssemblyFileVersionAttribute)attr[0]).Version, releaseId);
            }

            attr = asm.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if (attr.Length > 0)
            {
                this.Copyright = ((AssemblyCopyrightAttribute)attr[0]).Copyright;
            }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public string Version { get; private set; }

        /// <summary>
        /// Gets the copyright.
        /// </summary>
        /// <value>
        /// The copyright.
        /// </value>
        public string Copyright { get; private set; }
    }
}
