/*
 * One copy per user is kept. Main calls InitializeAsFirstInstance before building the App, and the
 * Boolean it returns decides whether this process runs or ends at once. The first process keeps
 * the mutex and the server channel in static fields until Cleanup, which Main calls after Run
 * returns. A later process calls InvokeFirstInstance on a proxy. That call runs in the first
 * process and queues SignalExternalCommandLineArgs on its UI thread, which brings the main window
 * to the front.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Shell
{
    /// <summary>
    /// Keeps one copy of the application per user: the first start owns a named mutex and listens
    /// on an IPC channel; a later start finds the mutex taken, hands its command line to the first
    /// over that channel and ends.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private const string ServiceName = "SingleInstanceApplicationService";
        private static Mutex instanceMutex;
        private static IpcServerChannel channel;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            // The user name makes the name per user: uniqueName "App" and user "U" give "AppU" and
            // the channel "AppU:SingleInstanceIPCChannel".
            string identifier = uniqueName + Environment.UserName;
            string channelName = identifier + ":SingleInstanceIPCChannel";
            bool firstInstance;
            // The out value is true only when this call created the mutex; the static field keeps
            // it referenced until Cleanup closes it.
            instanceMutex = new Mutex(true, identifier, out firstInstance);
            if (firstInstance)
            {
                var properties = new Hashtable { { "name", channelName }, { "portName", channelName }, { "exclusiveAddressUse", "false" } };
                channel = new IpcServerChannel(properties, new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
                ChannelServices.RegisterChannel(channel, true);
                RemotingServices.Marshal(new RemoteService(), ServiceName);
            }
            else
            {
                ChannelServices.RegisterChannel(new IpcClientChannel(), true);
                // The args list, which starts with the program path, is sent across processes;
                // this start then returns false and ends without running.
                var running = (RemoteService)RemotingServices.Connect(typeof(RemoteService), "ipc://" + channelName + "/" + ServiceName);
                running.InvokeFirstInstance(new List<string>(Environment.GetCommandLineArgs()));
            }
            return firstInstance;
        }

        /// <summary>
        /// Each field is nulled once released, so a second call does nothing.
        /// </summary>
        public static void Cleanup()
        {
            if (instanceMutex != null)
            {
                instanceMutex.Close();
                instanceMutex = null;
            }
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
        }

        private class RemoteService : MarshalByRefObject
        {
            public void InvokeFirstInstance(IList<string> args)
            {
                Application application = Application.Current;
                if (application != null)
                {
                    // The remote call arrives on a remoting thread, so the window work is queued
                    // to the UI dispatcher; BeginInvoke lets the calling process return without
                    // waiting for it.
                    application.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => ((TApplication)application).SignalExternalCommandLineArgs(args)));
                }
            }

            /// <summary>The service lives as long as the application.</summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
