/*
 * Tracks one run of a schedule as a separately launched program, from queuing through start,
 * repeated polling and cleanup. Start looks up the schedule and its session reference again, may
 * replace the session password with one read from the session file, builds arguments with
 * FormatCommandLine and launches the program; FormatCommandLine also records the log path that
 * Refresh later watches. Callers poll Refresh, which moves the instance between Running and
 * Inactive by the log file's age, kills it on the third stale poll, and records the end time,
 * final status and last-run entry once the process exits. Status changes pass through SetStatus,
 * which writes to a lazily created per-instance monitor file.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Globalization;

using Obnevio.QuickFields.Agent.ComponentModel;

namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Only the DataMember fields take part in data contract serialization, so the process handle,
    /// schedule object, file paths and counters are not carried across.
    /// </summary>
    [DataContract]
    public class ScheduleInstance : IExtensibleDataObject, IDisposable
    {
        /// <summary>
        /// Combined with the schedule name to derive the log, errors, summary, results and monitor
        /// file paths for this run.
        /// </summary>
        [DataMember]
        private string instanceId = null;

        [DataMember]
        private string scheduleName;

        [DataMember]
        private string sessionName;

        /// <summary>
        /// Copied from the process after a successful start so the id is kept in serialized form
        /// even though the Process object is not.
        /// </summary>
        [DataMember]
        private int processId = default(int);
        
        [DataMember]
        private DateTime startTime = default(DateTime);

        /// <summary>
        /// Set to the start time by Start, then to the log file's last write time on each Refresh,
        /// and to the exit time once the process ends; IdleTime measures from it.
        /// </summary>
        [DataMember]
        private DateTime lastActiveTime;

        /// <summary>
        /// Stays null until Refresh first sees the exited process; once set, the exit handling in
        /// Refresh does not run again.
        /// </summary>
        [DataMember]
        private DateTime? endTime;

        [DataMember]
        private InstanceStatus status;

        [DataMember]
        private string schedulerId;

        /// <summary>
        /// When non-empty, passed to the program as the -ci argument.
        /// </summary>
        [DataMember]
        private string cultureInfo;

        [DataMember]
        private string sessionId = null;

        /// <summary>
        /// Filled by FormatCommandLine; while it is empty Refresh skips the inactivity check.
        /// </summary>
        private string logFile = string.Empty;
        private string statFile = string.Empty;
        private string resultsFile = string.Empty;

        /// <summary>
        /// Null before Start, after any failed start and after Cleanup.
        /// </summary>
        private Process process = null;

        /// <summary>
        /// Set by the constructor, but Start looks the schedule up again by name instead of using
        /// this object.
        /// </summary>
        private Schedule schedule = null;

        /// <summary>
        /// Set by SetStatus each time the status changes into Queued.
        /// </summary>
        private DateTime queueTime;
        /// <summary>
        /// Raised by IncreasePressure and reset to zero by ReleasePressure; read through
        /// StarvationPressure.
        /// </summary>
        private int starvation = 0;

        private string commandLine = string.Empty;

        private StreamWriter monitorWriter = null;

        /// <summary>
        /// Once SetStatus receives Error this stays true for the rest of the run, even if the
        /// status later changes, and is passed to the last-run record.
        /// </summary>
        private bool hadErrors = false;

        /// <summary>
        /// Number of stale-log polls; reset only by Start or when a fresh log brings an Inactive
        /// instance back to Running.
        /// </summary>
        private int inactiveCount = 0;

        /// <summary>
        /// Set in Start's finally block, so Refresh does nothing until a start has been attempted,
        /// whether it succeeded, failed or threw.
        /// </summary>
        private bool isStarted = false;

        /// <summary>
        /// Holds members from incoming data that this contract does not declare.
        /// </summary>
        [NonSerialized]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private ExtensionDataObject theData = null;

        /// <summary>
        /// The schedule must not be null because its Name and session reference name are read at
        /// once; the instance begins with status None and no process.
        /// </summary>
        public ScheduleInstance(Schedule schedule, string schedulerId, string instanceId, string sessionId)
        {
            this.instanceId = instanceId;
            this.scheduleName = schedule.Name;
            this.sessionName = schedule.SessionReferenceName;
            this.schedulerId = schedulerId;
            this.schedule = schedule;
            this.sessionId = sessionId;

            this.status = InstanceStatus.None;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore()]
        public ExtensionDataObject ExtensionData
        {
            get { return this.theData; }
            set { this.theData = value; }
        }

        /// <summary>
        /// Gives -1 while there is no process or it is still running, and also after Cleanup has
        /// dropped the process.
        /// </summary>
        public int ExitCode
        {
            get
            {
                if ((this.process != null) && this.process.HasExited)
                {
                    return this.process.ExitCode;
                }
                return -1;
            }
        }

        public DateTime QueueTime
        {
            get { return queueTime; }
        }

        public string CultureInfo
        {
            get { return cultureInfo; }
            set
            {
                cultureInfo = value;
            }
        }

        public int StarvationPressure
        {
            get { return starvation; }
        }

        public bool IsRunning
        {
            get { return ((process != null) && !(process.HasExited)); }
        }

        public string InstanceId
        {
            get { return instanceId; }
        }

        public Process Process
        {
            get { return process; }
        }

        public string ScheduleName
        {
            get { return this.scheduleName; }
        }

        public DateTime StartTime
        {
            get { return this.startTime; }
        }

        public DateTime? EndTime
        {
            get { return this.endTime; }
        }

        /// <summary>
        /// Before Start, lastActiveTime is the default DateTime, so this gives a very large span.
        /// </summary>
        public TimeSpan IdleTime
        {
            get { return (DateTime.UtcNow - this.lastActiveTime); }
        }

        /// <summary>
        /// For example, started at 10:00 with no end time and now 10:05, this gives five minutes;
        /// once Refresh sets endTime the value stops growing.
        /// </summary>
        public TimeSpan Duration
        {
            get { return (this.endTime ?? DateTime.UtcNow) - this.startTime; }
        }

        public string CommandLine
        {
            get { return commandLine; }
        }

        public InstanceStatus Status
        {
            get { return this.status; }
            set
            {
                this.status = value;
            }
        }

        public Schedule Schedule
        {
            get { return this.schedule; }
        }

        public string SessionId
        {
            get { return sessionId; }
            set
            {
                sessionId = value;
            }
        }

        
        /// <summary>
        /// Creates the writer on first use, so any status or message write opens the monitor file.
        /// </summary>
        public StreamWriter MonitorWriter
        {
            get
            {
                if (monitorWriter == null)
                {
                    CreateMonitorWriter();
                }
                return monitorWriter;
            }
        }

        /// <summary>
        /// Disposes any current writer first so one monitor file handle is open per instance; a
        /// failure to create the folder is only logged and the writer is still opened, and because
        /// the writer does not append, recreating it empties the file.
        /// </summary>
        public void CreateMonitorWriter()
        {
            if (monitorWriter != null)
                monitorWriter.Dispose();
            FileInfo monitorFile = OutputLogReferenceProvider.GetOutputLogFile(this.ScheduleName, this.InstanceId, OutputLogPart.Monitor);

            string folder = monitorFile.DirectoryName;
            if (!Directory.Exists(folder))
            {
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch (IOException e)
                {
                    AgentLogger.WriteException(e);
                }
            }

            this.monitorWriter = new MonitorStreamWriter(monitorFile.FullName);
        }

        /// <summary>
        /// Writes a diagnostic line with the instance id and schedule name, then an information
        /// line.
        /// </summary>
        public void WriteQueued()
        {
            ScheduleInstance.WriteDiagnostic(this.MonitorWriter, Resources.MonitorStats, this.instanceId, this.ScheduleName);
            ScheduleInstance.WriteInformation(this.MonitorWriter, Resources.MonitorRunning);
        }
        
        /// <summary>
        /// Only the exception's message reaches the monitor file, not its type or stack.
        /// </summary>
        public void WriteError(Exception ex)
        {
            this.WriteError(ex.Message);
        }

        public void WriteError(string message, params object[] formatArgs)
        {
            WriteError(this.MonitorWriter, message, formatArgs);
        }

        public void WriteInformation(string message, params object[] formatArgs)
        {
            WriteInformation(this.MonitorWriter, message, formatArgs);
        }

        public void WriteDiagnostic(string message, params object[] formatArgs)
        {
            WriteDiagnostic(this.MonitorWriter, message, formatArgs);
        }

        /// <summary>
        /// Returns true only when the process was actually launched; a missing schedule or session
        /// reference gives Error, failed argument building gives Invalid, and a refused launch
        /// gives Error.
        /// </summary>
        public bool Start(string programFilepath)
        {
            try
            {
                inactiveCount = 0;
                process = new Process();

                // Uses the current stored definition rather than the schedule passed to the
                // constructor.
                Schedule schedule = ScheduleProvider.GetSchedule(scheduleName, false);
                SessionReference reference = (schedule == null) ? null : SessionReferenceProvider.GetReference(schedule.SessionReferenceName);
                if ((schedule == null) || (reference == null))
                {
                    this.status = InstanceStatus.Error;
                    if (schedule == null)
                    {
                        Exception exception = AgentErrors.NewInvalidOperationException(301, scheduleName);
                        WriteError(exception);
                    }
                    // Both errors can be written in one call; when the schedule is gone the
                    // session name falls back to the one captured at construction, and an empty
                    // name suppresses this second error.
                    if (reference == null)
                    {
                        string sessionName = (schedule == null) ? this.sessionName : schedule.SessionReferenceName;
                        if (!string.IsNullOrEmpty(sessionName))
                        {
                            Exception exception2 = AgentErrors.NewInvalidOperationException(302, new object[] { sessionName });
                            WriteError(exception2);
                        }
                    }
                    // Clearing the process keeps IsRunning false and ExitCode at -1 for a failed
                    // start.
                    process = null;
                    return false;
                }
                if (File.Exists(reference.SessionFilePath))
                {
                    // When the session file's adminPassword matches the reference's stored
                    // password, the reference takes the file's sessionPassword instead; a missing
                    // section or element leaves the stored password unchanged.
                    XElement sessionDoc = XElement.Load(reference.SessionFilePath);
                    if ((sessionDoc != null))
                    {
                        XElement securityNode = sessionDoc.Element("security");
                        if (securityNode != null)
                        {
                            Helpers.SecureString sessionPassword = GetPasswordFromXml(securityNode.Element("adminPassword"));
                            if(sessionPassword != null && sessionPassword.Equals(reference.SessionPassword))
                            {
                                var newPassword = GetPasswordFromXml(securityNode.Element("sessionPassword"));
                                if (newPassword != null)
                                {
                                    reference.SessionPassword = newPassword;
                                }
                            }
                        }
                    }
                }

                bool isValid = false;
                // Besides the arguments, this sets logFile and decides isValid.
                commandLine = FormatCommandLine(schedule, reference, out isValid);
                process.StartInfo = new ProcessStartInfo(programFilepath, commandLine);
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = true;
                // The start and activity times are set before the validity check, so Invalid and
                // failed starts still carry a start time.
                startTime = DateTime.UtcNow;
                lastActiveTime = startTime;

                if (isValid)
                {
                    if (process.Start())
                    {
                        processId = process.Id;
                        this.SetStatus(InstanceStatus.Running);
                        return true;
                    }
                    else
                    {
                        process = null;
                        this.SetStatus(InstanceStatus.Error);
                        return false;
                    }
                }
                else
                {
                    process = null;
                    this.SetStatus(InstanceStatus.Invalid);
                    return false;
                }
            }
            finally
            {
                // Runs even on exceptions so later Refresh calls are allowed to poll.
                isStarted = true;
            }
        }

        /// <summary>
        /// Returns null when the element is missing, carries an isNil attribute, lacks a
        /// SecureString child or its Version or Value attribute, or has a version above 3. Version
        /// 3 uses the two-argument constructor; lower versions pass a third flag that is true only
        /// for version 1. An unparsable Version makes TryParse store 0, so "abc" is handled like
        /// version 2 with the flag false.
        /// </summary>
        private Helpers.SecureString GetPasswordFromXml(XElement passwordElement)
        {
            if(passwordElement != null && passwordElement.Attribute("isNil") == null)
            {
                var secureStringElement = passwordElement.Element("SecureString");
                if(secureStringElement != null)
                {
                    var versionAttribute = secureStringElement.Attribute("Version");
                    var valueAttribute = secureStringElement.Attribute("Value");
                    if(versionAttribute != null && valueAttribute != null)
                    {
                        int version = 1;
                        int.TryParse(versionAttribute.Value, out version);
                        if (version == 3)
                        {
                            return new Helpers.SecureString(valueAttribute.Value, true);
                        }
                        else if (version < 3)
                        {
                            return new Helpers.SecureString(valueAttribute.Value, true , version == 1);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the id before killing because the process must still be present; with no process
        /// nothing happens. Lock files matching the current user name and the pid are then deleted,
        /// for example "svc_*(4120).xml" for user svc and pid 4120, and any error while deleting
        /// them is logged, not thrown.
        /// </summary>
        public void KillProcess()
        {
            int pid=-1;
            if (this.process != null)
            {
                pid = this.process.Id;
                this.process.Kill();
                this.SetStatus(InstanceStatus.Killed);
            }
            if (pid != -1)
            {
                try
                {
                    DirectoryInfo folder = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obnevio\Quick Fields\Locks"));
                    string searchPattern = string.Format("{0}_*({1}).xml", Environment.UserName, pid);
                    if(folder.Exists)
                    {
                        FileInfo[] locks = folder.GetFiles(searchPattern);
                        foreach (FileInfo f in locks)
                        {
                            f.Delete();
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.WriteDiagnostic(ex.Message);
                    AgentLogger.WriteDiagnosticError(ex);
                }
            }
        }

        /// <summary>
        /// Meant to be called repeatedly; inactivityTimer is the longest the log may go unwritten
        /// before the instance counts as inactive.
        /// </summary>
        public void Refresh(TimeSpan inactivityTimer)
        {
            if (!isStarted)
            {
                return;
            }

            try
            {
                try
                {
                    // A failed refresh of the process data is logged and polling continues.
                    if (this.process != null) this.process.Refresh();
                }
                catch (Exception ex)
                {
                    AgentLogger.WriteDiagnosticError(ex);
                }

                if (!string.IsNullOrEmpty(this.logFile))
                {
                    FileInfo file = new FileInfo(logFile);
                    if (file.Exists)
                    {
                        lastActiveTime = file.LastWriteTimeUtc;
                        // For example, with a ten-minute timer and a log last written twelve
                        // minutes ago, a Running instance becomes Inactive and the count rises; on
                        // the third stale poll the process is killed, and later stale polls pass 3
                        // without killing again.
                        if ((DateTime.UtcNow - lastActiveTime) > inactivityTimer)
                        {
                            if (this.status == InstanceStatus.Running)
                                this.SetStatus(InstanceStatus.Inactive);
                            this.inactiveCount++;
                            if (this.inactiveCount == 3)
                            {
                                this.KillProcess();
                            }
                        }
                        else
                        {
                            // A fresh log only changes state when the instance is Inactive; a
                            // Running instance keeps its count.
                            if (this.status == InstanceStatus.Inactive)
                            {
                                this.inactiveCount = 0;
                                this.SetStatus(InstanceStatus.Running);
                            }
                        }
                    }
                }
                // The endTime check makes this exit handling run once per run.
                if ((this.process != null) && process.HasExited && !endTime.HasValue)
                {
                    endTime = process.ExitTime.ToUniversalTime();
                    lastActiveTime = endTime.Value;
                    // Killed and Inactive keep their status; otherwise an errors file longer than
                    // 20 bytes marks the run Error, and anything else, including a missing file,
                    // marks it Completed.
                    if (this.status != InstanceStatus.Killed && this.status != InstanceStatus.Inactive)
                    {
                        FileInfo errFile = OutputLogReferenceProvider.GetOutputLogFile(this.ScheduleName, this.InstanceId, OutputLogPart.Errors);
                        if (errFile.Exists && errFile.Length > 20)
                        {
                            SetStatus(InstanceStatus.Error);
                        }
                        else
                        {
                            SetStatus(InstanceStatus.Completed);
                        }
                    }

                    if (status == InstanceStatus.Error || status == InstanceStatus.Inactive || status == InstanceStatus.Killed)
                    {
                        // Writes a T line whose value tells whether the run was killed.
                        WriteKilledOrInactive(this.MonitorWriter, status == InstanceStatus.Killed);
                    }
                    
                    LastRunWriter.WriteLastRun(this.scheduleName, this.instanceId, this.hadErrors, this.status == InstanceStatus.Inactive, this.status == InstanceStatus.Killed);
                }
            }
            catch (Exception ex)
            {
                this.WriteDiagnostic(ex.Message);
                AgentLogger.WriteDiagnosticError(ex);
            }
        }

        public void IncreasePressure()
        {
            this.starvation++;
        }

        public void ReleasePressure()
        {
            this.starvation = 0;
        }

        /// <summary>
        /// A monitor line is written only on a real change, but hadErrors is set whenever Error is
        /// passed, even if the status was already Error.
        /// </summary>
        public void SetStatus(InstanceStatus status)
        {
            if (this.status != status)
            {
                this.status = status;
                WriteInformation(this.MonitorWriter, Resources.MonitorStatus, ScheduleInstance.GetInstanceStatusString(this.status));
                if (this.status == InstanceStatus.Queued)
                {
                    this.queueTime = DateTime.UtcNow;
                }
            }

            if (status == InstanceStatus.Error)
            {
                hadErrors = true;
            }
        }

        public Results GetResults()
        {
            return ResultsProvider.GetResult(scheduleName, this.InstanceId);
        }

        /// <summary>
        /// Exceptions are logged, not thrown; after this, any access to MonitorWriter opens a new
        /// writer that empties the monitor file.
        /// </summary>
        public void Cleanup()
        {
            try
            {
                if (this.monitorWriter != null)
                {
                    this.monitorWriter.Dispose();
                    this.monitorWriter = null;
                }
                if (this.process != null)
                {
                    this.process.Dispose();
                    this.process = null;
                }
            }
            catch (Exception ex)
            {
                AgentLogger.WriteDiagnosticError(ex);
            }
        }

        void IDisposable.Dispose()
        {
            this.Cleanup();
        }

        public OutputLogReference GetLog()
        {
            return null;
        }

        /// <summary>
        /// Nothing is valid unless ScanPages or StoreDocuments is set and succeeds; with both set,
        /// the StoreDocuments result decides, so a ScanPages failure can be overridden by a later
        /// success.
        /// </summary>
        protected string FormatCommandLine(Schedule schedule, SessionReference reference, out bool isValid)
        {
            string os = OutputLogReference.CreateLogFilePath(this.scheduleName, this.instanceId, OutputLogPart.Log);
            string or = Results.CreateLogFilePath(this.scheduleName, this.instanceId);
            string s = reference.SessionFilePath;
            string errorFile = OutputLogReference.CreateLogFilePath(this.scheduleName, this.instanceId, OutputLogPart.Errors);
            string summaryFile = OutputLogReference.CreateLogFilePath(this.scheduleName, this.instanceId, OutputLogPart.Summary);

            Dictionary<string, string> arguments = new Dictionary<string, string>();

            this.logFile = os;

            isValid = false;

            if (schedule.HasOption(ScheduleOptionFlags.ScanPages))
            {
                try
                {
                    // Stays empty, and so becomes a bare -u flag, when the reference has no
                    // session password.
                    arguments["u"] = string.Empty;
                    if(reference.SessionPassword != null)
                    {
                        // The decrypted password is rewrapped in a new SecureString with the given
                        // string as its third argument, and that object's Cipher becomes the
                        // value; the bare -e flag goes with it.
                        var decryptedPassword = new Helpers.SecureString(reference.SessionPassword.Decrypt(), false, "{EXE-PASSWORD-PLACEHOLDER}");
                        arguments["u"] = decryptedPassword.Cipher;
                        arguments["e"] = string.Empty;
                    }
                    isValid = true;
                }
                catch (Exception ex)
                {
                    if (schedule != null)
                    {
                        ex.Data["Schedule"] = schedule.Name;
                    }
                    if(reference != null)
                    {
                        ex.Data["Reference"] = reference.Name;
                    }
                    AgentLogger.WriteException(ex);
                    isValid = false;
                }
            }

            if (schedule.HasOption(ScheduleOptionFlags.StoreDocuments))
            {
                try
                {
                    arguments["s"] = string.Empty;
                    if(reference.SessionPassword != null)
                    {
                        var decryptedPassword = new Helpers.SecureString(reference.SessionPassword.Decrypt(), false, "{EXE-PASSWORD-PLACEHOLDER}");
                        arguments["s"] = decryptedPassword.Cipher;
                        arguments["e"] = string.Empty;
                    }
                    isValid = true;
                }
                catch (Exception ex)
                {
                    if (schedule != null)
                    {
                        ex.Data["Schedule"] = schedule.Name;
                    }
                    if (reference != null)
                    {
                        ex.Data["Reference"] = reference.Name;
                    }
                    AgentLogger.WriteException(ex);
                    isValid = false;
                }
            }

            // These four are added in every case, whatever the options.
            arguments["o"] = os;
            arguments["os"] = or;
            arguments["errorFile"] = errorFile;
            arguments["summaryFile"] = summaryFile;

            if (!string.IsNullOrEmpty(cultureInfo))
                arguments["ci"] = cultureInfo;

            // Empty values become a bare "-key", others "-key" followed by the quoted value; the
            // quoted session file path comes last. For ScanPages without a password and no
            // culture, the result holds a bare -u, quoted -o, -os, -errorFile and -summaryFile
            // values, then the session path.
            StringBuilder sb = new StringBuilder();

            foreach(string key in arguments.Keys)
            {
                string value = arguments[key];
                if(string.IsNullOrEmpty(value))
                {
                    sb.AppendFormat("-{0} ", key);
                }
                else
                {
                    sb.AppendFormat("-{0} \"{1}\" ", key, value);
                }
            }
            sb.AppendFormat("\"{0}\"", s);
            return sb.ToString();
        }
        
        /// <summary>
        /// Formatting happens only when arguments are given, so a message like "50% {done}" with no
        /// arguments is written unchanged; each line starts with a type letter and the UTC time in
        /// invariant culture.
        /// </summary>
        private static void WriteDiagnostic(StreamWriter outputLog, string message, params object[] formatArgs)
        {
            if(formatArgs.Length>0)
            {
                message = string.Format(message, formatArgs);
            }
            outputLog.WriteLine("D ({0}):{1}", DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture), message);
        }

        private static void WriteError(StreamWriter outputLog, string message, params object[] formatArgs)
        {
            if (formatArgs.Length > 0)
            {
                message = string.Format(message, formatArgs);
            }
            outputLog.WriteLine("E ({0}):{1}", DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture), message);
        }

        private static void WriteInformation(StreamWriter outputLog, string message, params object[] formatArgs)
        {
            if (formatArgs.Length > 0)
            {
                message = string.Format(message, formatArgs);
            }
            outputLog.WriteLine("I ({0}):{1}", DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture), message);
        }

        /// <summary>
        /// The value after the colon is the bool's text, True or False.
        /// </summary>
        private static void WriteKilledOrInactive(StreamWriter outputLog, bool wasKilled)
        {
            outputLog.WriteLine("T ({0}):{1}", DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture), wasKilled);
        }

        /// <summary>
        /// None and any status not listed here, such as Invalid, are shown with the None text.
        /// </summary>
        private static string GetInstanceStatusString(InstanceStatus status)
        {
            switch (status)
            {
                case InstanceStatus.Running:
                    return Resources.InstanecStatus_Running;
                case InstanceStatus.Queued:
                    return Resources.InstanceStatus_Queued;
                case InstanceStatus.Completed:
                    return Resources.InstanceStatus_Completed;
                case InstanceStatus.Killed:
                    return Resources.InstanceStatus_Killed;
                case InstanceStatus.Error:
                    return Resources.InstanceStatus_Error;
                case InstanceStatus.Inactive:
                    return Resources.InstanceStatus_Inactive;
                case InstanceStatus.None:
                default:
                    return Resources.InstanceStatus_None;
            }
        }

        /// <summary>
        /// Opens the file for overwrite in UTF-8 and keeps it hidden while it is being written,
        /// removing the hidden attribute once the writer is disposed.
        /// </summary>
        public class MonitorStreamWriter : StreamWriter
        {
            FileInfo file;
            public MonitorStreamWriter(string path) : base(path, false, Encoding.UTF8)
            {
                this.file = new FileInfo(path);
                this.file.Attributes |= FileAttributes.Hidden;
            }
            internal static StreamWriter Create(string path)
            {
                return new MonitorStreamWriter(path);
            }
            protected override void Dispose(bool disposing)
            {
                // The file is refreshed because FileInfo keeps its attributes from when it was
                // read; errors while unhiding are ignored so disposal never throws for them.
                base.Dispose(disposing);
                try
                {
                    file.Refresh();
                    file.Attributes &= ~FileAttributes.Hidden;
                }
                catch { }
            }
        }
    }
}
