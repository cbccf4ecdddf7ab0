/*
 * Runs an SMTP responder on the given loopback port, on a background thread started by the
 * constructor, serving one connection at a time. Each connection gets a 220 greeting. DATA
 * collects lines up to a lone "." into Messages, QUIT ends the connection, and every other command
 * is answered with 250. Dispose stops the listener, which makes the blocked accept throw and ends
 * the thread through the caught exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Obnevio.QuickFields.Tests.MetadataUpdater
{
    /// <summary>
    /// A minimal SMTP server on 127.0.0.1 that keeps the messages it is sent (the mail server of the test host).
    /// </summary>
    internal sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Thread thread;

        public SmtpSink(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            // A background thread does not keep the test process alive if Dispose is never called.
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public List<string> Messages { get; } = new List<string>();

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // The next client is accepted only after this one sends QUIT or disconnects.
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                    using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                    {
                        writer.WriteLine("220 localhost");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Commands are matched case-insensitively by upper-casing the line and
                            // testing its prefix, so any arguments after the verb are ignored.
                            string command = line.ToUpperInvariant();
                            if (command.StartsWith("DATA"))
                            {
                                writer.WriteLine("354 go on");
                                var message = new StringBuilder();
                                // A null read, when the client is gone, also ends the message, and
                                // the text read so far is still kept.
                                while ((line = reader.ReadLine()) != null && line != ".")
                                {
                                    message.AppendLine(line);
                                }
                                // Code reading Messages from other threads must lock the same list
                                // to see whole additions.
                                lock (Messages)
                                {
                                    Messages.Add(message.ToString());
                                }
                                writer.WriteLine("250 kept");
                            }
                            else if (command.StartsWith("QUIT"))
                            {
                                writer.WriteLine("221 bye");
                                break;
                            }
                            else
                            {
                                writer.WriteLine("250 ok");
                            }
                        }
                    }
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
