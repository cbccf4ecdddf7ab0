using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Shell;

namespace Obnevio.QuickFields.Scanning
{
    /// <summary>
    /// The program: one copy per user (a second start hands its command line to the first and
    /// ends), then the bootstrapper builds the container, the modules and the main window.
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        private const string InstanceName = "Obnevio.QuickFields.Scanning";

        [STAThread]
        public static void Main()
        {
            if (SingleInstance<App>.InitializeAsFirstInstance(InstanceName))
            {
                var application = new App();
                application.InitializeComponent();
                application.Run();
                SingleInstance<App>.Cleanup();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new Bootstrapper().Run();
        }

        /// <summary>
        /// A second start brings the running window to the front.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            Window window = MainWindow;
            if (window == null)
            {
                return false;
            }
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
            return true;
        }
    }
}
