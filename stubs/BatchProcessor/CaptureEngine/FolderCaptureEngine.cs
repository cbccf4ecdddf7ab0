// Stands in for the product's out-of-process capture engines (folder import, scanner drivers, print
// and repository capture): one engine behind IBPEngineEx that takes its pages from a folder. It keeps
// the properties it is given under their engine names, runs on its own thread once started, and
// raises the engine events (_IBPEngineExEvents) on the sinks advised through its connection point.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor.CaptureEngine
{
    /// <summary>
    /// The folder import engine. Properties it acts on: SEARCHDIRECTORY, INCLUDESUBFOLDERS,
    /// PAGEFILTER (patterns split by ';'), SCANUNTIL and TIMEOUT (seconds to wait for new files),
    /// DELETEFILES and MOVETOPATH (what happens to a file once taken). Image files become pages,
    /// other files documents with the file as their electronic file.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid(FolderCaptureEngine.ClassID)]
    public class FolderCaptureEngine : IBPEngineEx, IConnectionPointContainer
    {
        public const string ClassID = "0E6B4E3C-51D7-4C8B-9A0B-6F1C2D9E7A15";

        private static readonly string[] ImageExtensions = { ".tif", ".tiff", ".png", ".jpg", ".jpeg", ".bmp", ".gif" };

        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly EngineConnectionPoint events;
        private readonly object runLock = new object();
        private Thread runner;
        private volatile bool stopRequested;
        private bool initialized;

        public FolderCaptureEngine()
        {
            events = new EngineConnectionPoint(this);
            properties["SEARCHDIRECTORY"] = string.Empty;
            properties["INCLUDESUBFOLDERS"] = false;
            properties["PAGEFILTER"] = "*.*";
            properties["SCANUNTIL"] = false;
            properties["TIMEOUT"] = 30;
            properties["DELETEFILES"] = false;
            properties["MOVETOPATH"] = string.Empty;
            properties["PRESORT"] = false;
            properties["REMOVEPATHDRIVE"] = false;
            properties["PDFIMPORT"] = true;
            properties["PDFIMPORTTEXT"] = true;
            properties["PDFIMPORTIMAGES"] = true;
            properties["PDFFLATTENFIELDS"] = false;
            properties["PDFIMPORTANNOTS"] = false;
            properties["PDFIMPORTMONOCHROME"] = false;
            properties["PDFUSECUSTOMDPI"] = false;
            properties["PDFIMAGEDPI"] = 300;
            properties["PDFKEEPEDOC"] = false;
            OutputDirectory = Path.Combine(Path.GetTempPath(), "FolderCaptureEngine", Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Where the engine copies the files it takes; the pages and documents point at the copies.
        /// </summary>
        public string OutputDirectory { get; set; }

        public string XML
        {
            get
            {
                return new System.Xml.Linq.XElement("Engine", properties.Select(p => new System.Xml.Linq.XElement("Property",
                    new System.Xml.Linq.XAttribute("Name", p.Key), Convert.ToString(p.Value, CultureInfo.InvariantCulture)))).ToString();
            }
        }

        public string Culture { get; set; }

        public bool SinglePage { get; set; }

        public bool IsRunning
        {
            get { return runner != null; }
        }

        /// <summary>
        /// A property by its engine name; null for a name the engine does not know.
        /// </summary>
        public object this[string Name]
        {
            get
            {
                lock (properties)
                {
                    object value;
                    return properties.TryGetValue(Name, out value) ? value : null;
                }
            }

            set
            {
                lock (properties)
                {
                    properties[Name] = value;
                }
            }
        }

        public object GetPropertyNames()
        {
            lock (properties)
            {
                return properties.Keys.ToArray();
            }
        }

        public void Initialize(int reserved)
        {
            initialized = true;
        }

        /// <summary>
        /// Shows the engine's own settings dialog over its properties.
        /// </summary>
        public void ShowDialog(DialogExTypeEnum bpDialog, int windowHandle)
        {
            using (var dialog = new EngineSettingsForm(this, bpDialog))
            {
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Starts taking files on the engine's thread; EngineStarted and EngineStopped frame the run.
        /// </summary>
        public void StartEngine()
        {
            if (!initialized)
            {
                throw new COMException("The engine is not initialized.", unchecked((int)0x8000FFFF));
            }
            lock (runLock)
            {
                if (runner != null)
                {
                    return;
                }
                stopRequested = false;
                runner = new Thread(Run) { IsBackground = true, Name = "Capture engine" };
                runner.Start();
            }
        }

        public void StopEngine()
        {
            stopRequested = true;
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            throw new NotImplementedException();
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(_IBPEngineExEvents).GUID)
            {
                throw new COMException("No such connection point.", unchecked((int)0x80040200));
            }
            ppCP = events;
        }

        /// <summary>
        /// Raises Info on the sinks, as the engine does for its progress and callback messages.
        /// </summary>
        protected void RaiseInfo(string message, int messageType)
        {
            Raise(s => s.Info(message, messageType));
        }

        private void Run()
        {
            Raise(s => s.EngineStarted());
            try
            {
                var taken = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                int pageNumber = 0;
                DateTime lastFound = DateTime.UtcNow;
                bool scanUntil = Convert.ToBoolean(this["SCANUNTIL"], CultureInfo.InvariantCulture);
                int timeout = Convert.ToInt32(this["TIMEOUT"], CultureInfo.InvariantCulture);
                while (!stopRequested)
                {
                    string next = FindFiles().FirstOrDefault(f => !taken.Contains(f));
                    if (next != null)
                    {
                        taken.Add(next);
                        lastFound = DateTime.UtcNow;
                        Take(next, ++pageNumber);
                        if (SinglePage)
                        {
                            break;
                        }
                    }
                    else if (!scanUntil || SinglePage || (DateTime.UtcNow - lastFound).TotalSeconds >= timeout)
                    {
                        break;
                    }
                    else
                    {
                        Thread.Sleep(200);
                    }
                }
            }
            catch (Exception ex)
            {
                Raise(s => s.Error(ex.Message, ex.HResult));
            }
            finally
            {
                lock (runLock)
                {
                    runner = null;
                }
                Raise(s => s.EngineStopped());
            }
        }

        /// <summary>
        /// What there is to take (a file is taken once per run).
        /// </summary>
        protected virtual IEnumerable<string> FindFiles()
        {
            string directory = this["SEARCHDIRECTORY"] as string;
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                throw new DirectoryNotFoundException("The folder to import from does not exist: " + directory);
            }
            var option = Convert.ToBoolean(this["INCLUDESUBFOLDERS"], CultureInfo.InvariantCulture) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            string filter = this["PAGEFILTER"] as string;
            string[] patterns = (string.IsNullOrEmpty(filter) ? "*.*" : filter).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            return patterns.SelectMany(p => Directory.GetFiles(directory, p.Trim(), option)).Distinct().OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
        }

        protected virtual void Take(string file, int pageNumber)
        {
            Directory.CreateDirectory(OutputDirectory);
            string copy = Path.Combine(OutputDirectory, pageNumber.ToString("D4", CultureInfo.InvariantCulture) + "_" + Path.GetFileName(file));
            File.Copy(file, copy, true);

            if (Convert.ToBoolean(this["DELETEFILES"], CultureInfo.InvariantCulture))
            {
                File.Delete(file);
            }
            else if (!string.IsNullOrEmpty(this["MOVETOPATH"] as string))
            {
                string target = Path.Combine((string)this["MOVETOPATH"], Path.GetFileName(file));
                Directory.CreateDirectory((string)this["MOVETOPATH"]);
                File.Delete(target);
                File.Move(file, target);
            }

            if (ImageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
            {
                var page = new BPPage(pageNumber, copy);
                page.Tokens.AddToken(new BPToken("Source File") { TokenValue = file });
                Raise(s => s.PageCreated(page));
            }
            else
            {
                var document = new BPDocument(Path.GetFileNameWithoutExtension(file), copy);
                document.Tokens.AddToken(new BPToken("Source File") { TokenValue = file });
                Raise(s => s.DocumentCreated(document));
            }
        }

        protected void Raise(Action<_IBPEngineExEvents> raise)
        {
            foreach (var sink in events.Sinks)
            {
                raise(sink);
            }
        }
    }
}
