using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Interop.BPINTERFACES10Lib;
using Obnevio.BatchProcessor;
using Obnevio.QuickFields.Connection.Utilities;

namespace Obnevio.QuickFields.Tests.Processes
{
    /// <summary>
    /// Does the engine's part for the process tests: converts the designer's process XML with
    /// 003's ProcessConverter, creates the process by its ProgId and loads its settings.
    /// </summary>
    internal static class ProcessHost
    {
        public static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Processes", "Data", name);
        }

        /// <summary>
        /// Copies a data file into a new temporary folder (processes write beside their input).
        /// </summary>
        public static string TempCopy(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), "ProcessesTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.Copy(DataFile(name), path);
            return path;
        }

        /// <summary>
        /// The runtime Process element 003 writes for one designer process element.
        /// </summary>
        public static XElement ToRuntime(XElement uiProcess)
        {
            XElement runtime = ProcessConverter.ConvertFromUIXmlToRuntimeXml(new XElement("Processes", uiProcess), "Processes", new Obnevio.QuickFields.Connection.ProcessingCharacteristics(), null);
            return runtime.Descendants("Process").Single();
        }

        /// <summary>
        /// Creates the class whose ProgId is the element's ProgID (there is no COM registry here)
        /// and loads the element into it.
        /// </summary>
        public static IBPProcessEx Create(XElement runtimeProcess)
        {
            string progId = (string)runtimeProcess.Attribute("ProgID");
            Type type = new[] { typeof(BPPDFProcessor.ReadPDFProcess).Assembly, typeof(Obnevio.QuickFields.Processes.Barcode.QFBarcode10).Assembly }
                .SelectMany(a => a.GetTypes())
                .Single(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == progId));
            var process = (IBPProcessEx)Activator.CreateInstance(type);
            process.LoadProperties(new XmlMarkup(runtimeProcess));
            return process;
        }
    }
}
