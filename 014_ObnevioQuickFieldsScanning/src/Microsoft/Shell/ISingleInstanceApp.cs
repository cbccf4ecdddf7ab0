using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Shell
{
    /// <summary>
    /// Defines the interface to be implemented by the derived WPF application class.
    /// </summary>
    public interface ISingleInstanceApp
    {
        /// <summary>
        /// Takes the argument list of a second launch that was passed to the running instance. The
        /// returned bool is the implementer's result.
        /// </summary>
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
