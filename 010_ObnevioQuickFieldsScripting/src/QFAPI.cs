using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.QuickFields.Scripting.ComponentModel;
using Obnevio.Project;

namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// QuickFields API object. Allows you to work with QuickFields within a script file.
    /// </summary>
    /// <include file='API.xml' path='API/Class[@name="QFAPI"]/*'/>
    public sealed class QFAPI: MarshalByRefObject
    {	
        private static QFAPI instance;
        /// <summary>
        /// Signature used to marshal ShowDialog onto the owner form's thread.
        /// </summary>
        private delegate DialogResult ShowDialogCallback(Form formToShow, Form parentForm);
        
        /// <summary>
        /// Private so scripts reach the single shared object through Instance only.
        /// </summary>
        private QFAPI() {}
                
        /// <summary>
        /// Represents the object that manages the scan engines.
        /// </summary>
        /// <include file='API.xml' path='API/Property[@name="ScanEngine"]/*'/>
        public IQFEngineInfo ScanEngine 
        {
            // A new EngineInfo is built on every read, so two reads never return the same
            // reference.
            get { return new EngineInfo(); }
        }

        /// <summary>
        /// The object that stores information about the current QuickFields session.
        /// </summary>
        public IQFSessionInfo Session 
        {
            // Likewise a new SessionInfo on every read; compare contents, not references.
            get { return new SessionInfo(); }
        }
        
        internal static QFAPI Instance
        {
            get
            {
                // Created lazily on first access. Every later caller gets this same object.
                if (instance == null)
                    instance = new QFAPI();               
                return instance;
            }
        }
                
        /// <summary>
        /// Shows the specified form. For silent execution, it takes into account the IsSilent flag of BPManager.Application.
        /// </summary>
        /// <param name="formToShow">Form to show.</param>
        /// <returns>Returns dialog result if form is shown and DialogResult.None in silent execution mode.</returns>
        /// <include file='API.xml' path='API/Method[@name="ShowDialog"]/*'/>
        public DialogResult ShowDialog(System.Windows.Forms.Form formToShow)
        {
            // In silent runs the form is never shown and None comes back, so callers must read
            // None as "not shown" rather than as a user choice.
            if (Obnevio.BatchProcessor.BPManager.Application.IsSilent)
                return DialogResult.None;

            // The project's active form takes precedence as owner. The application's active form
            // is used only when the project has none.
            Form parentForm = BaseProject.ActiveForm;
            if (parentForm == null) parentForm = Form.ActiveForm;

            try
            {
                // With no owner at all the dialog is still modal, just not parented to any window.
                if (parentForm == null)
                    return formToShow.ShowDialog();
                // Windows Forms controls may only be touched on the thread that created them.
                // Invoke runs the dialog on the parent's thread and blocks until it closes. The
                // boxed DialogResult it returns is then unboxed here.
                if (parentForm != null && parentForm.InvokeRequired)
                    return (DialogResult) parentForm.Invoke(new ShowDialogCallback(InvokedShowForm), new object[] {formToShow, parentForm});
                else
                    return formToShow.ShowDialog(parentForm);
            }
            catch(System.Runtime.Remoting.RemotingException ex)
            {
                // Only remoting failures are caught. They are reported as an error message and the
                // call answers None. Any other exception from the form reaches the script.
                WriteErrorMessage(ex.ToString());
                return DialogResult.None;
            }

        }
        /// <summary>
        /// Invoke target for ShowDialog. Its parameter list must stay in step with
        /// ShowDialogCallback and with the object array passed to Invoke.
        /// </summary>
        DialogResult InvokedShowForm(Form formToShow, Form parentForm)
        {
            return formToShow.ShowDialog(parentForm);
        }


        /// <summary>
        /// Writes an error message to the message log, but does not place it in the log file.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteErrorMessage"]/*'/>
        public void WriteErrorMessage(string text)
        {
            // Overloads without includeInLog always pass false.
            WriteErrorMessage(text, false);
        }


        /// <summary>
        /// Writes an error message to the message log a d log file.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <param name="includeInLog">True – writes the message to the log file, False – no.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteErrorMessage"][3]/*'/>
        public void WriteErrorMessage(string text, bool includeInLog)
        {
            Obnevio.BatchProcessor.ComponentModel.OutputMessage message = new Obnevio.BatchProcessor.ComponentModel.OutputMessage(text, Obnevio.BatchProcessor.ComponentModel.OutputMessageType.Error);
            WriteOutputMessage(message, includeInLog);
        }


        /// <summary>
        /// Writes an error message to the message log, which is related to a particular document, but does not place it in the log file.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <param name="document">The shortcut to the document.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteErrorMessage"][2]/*'/>
        public void WriteErrorMessage(string text, IQFDocumentBase document)
        {
            WriteErrorMessage(text, false, document);
        }


        /// <summary>
        /// Writes an error message to the message log and log file, which is related to a particular document.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <param name="includeInLog">True – writes the message to the log file, False – no.</param>
        /// <param name="document">The shortcut to the document.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteErrorMessage"][4]/*'/>
        public void WriteErrorMessage(string text, bool includeInLog, IQFDocumentBase document)
        {
            // A null document, or one not implementing IQFDocumentInternal, yields a null doc. The
            // message is then written untied to any document rather than failing.
            IQFDocumentInternal iqfDoc = document as IQFDocumentInternal;
            Obnevio.BatchProcessor.ComponentModel.IDocument doc = iqfDoc != null ? iqfDoc.ActualDocument : null;
            Obnevio.BatchProcessor.ComponentModel.OutputMessage message = new Obnevio.BatchProcessor.ComponentModel.OutputMessage(text, Obnevio.BatchProcessor.ComponentModel.OutputMessageType.Error, doc);
            WriteOutputMessage(message, includeInLog);
        }


        /// <summary>
        /// Writes a warning message to the message log, but does not place it in the log file.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteWarningMessage"]/*'/>
        public void WriteWarningMessage(string text)
        {
            WriteWarningMessage(text, false);
        }


        /// <summary>
        /// Writes a warning message to the message log and log file.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <param name="includeInLog">True – writes the message to the log file, False – no.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteWarningMessage"][3]/*'/>
        public void WriteWarningMessage(string text, bool includeInLog)
        {
            Obnevio.BatchProcessor.ComponentModel.OutputMessage message = new Obnevio.BatchProcessor.ComponentModel.OutputMessage(text, Obnevio.BatchProcessor.ComponentModel.OutputMessageType.Warning);
            WriteOutputMessage(message, includeInLog);
        }


        /// <summary>
        /// Writes a warning message to the message log, which is related to the specific document, but does not place it in the log file.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <param name="document">The shortcut to the document.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteWarningMessage"][2]/*'/>
        public void WriteWarningMessage(string text, IQFDocumentBase document)
        {
            WriteWarningMessage(text, false, document);
        }


        /// <summary>
        /// Writes a warning message to the message log and log file, which is related to the specific document.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <param name="includeInLog">True – writes the message to the log file, False – no.</param>
        /// <param name="document">The shortcut to the document.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteWarningMessage"][4]/*'/>
        public void WriteWarningMessage(string text, bool includeInLog, IQFDocumentBase document)
        {
            // Same document handling as for errors: anything not IQFDocumentInternal leaves the
            // message untied.
            IQFDocumentInternal iqfDoc = document as IQFDocumentInternal;
            Obnevio.BatchProcessor.ComponentModel.IDocument doc = iqfDoc != null ? iqfDoc.ActualDocument : null;
            Obnevio.BatchProcessor.ComponentModel.OutputMessage message = new Obnevio.BatchProcessor.ComponentModel.OutputMessage(text, Obnevio.BatchProcessor.ComponentModel.OutputMessageType.Warning, doc);
            WriteOutputMessage(message, includeInLog);
        }


        /// <summary>
        /// Writes a message to the message log, but does not place it in the log file.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteMessage"]/*'/>
        public void WriteMessage(string text)
        {
            WriteMessage(text, false);
        }


        /// <summary>
        /// Writes a message to the message log, and log file.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <param name="includeInLog">True – writes the message to the log file, False – no.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteMessage"][3]/*'/>
        public void WriteMessage(string text, bool includeInLog)
        {
            Obnevio.BatchProcessor.ComponentModel.OutputMessage message = new Obnevio.BatchProcessor.ComponentModel.OutputMessage(text, Obnevio.BatchProcessor.ComponentModel.OutputMessageType.Information);
            WriteOutputMessage(message, includeInLog);
        }


        /// <summary>
        /// Writes a message to the message log, which is related to a particular document, but does not place it in the log file.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <param name="document">The shortcut to the document.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteMessage"][2]/*'/>
        public void WriteMessage(string text, IQFDocumentBase document)
        {
            WriteMessage(text, false, document);
        }


        /// <summary>
        /// Writes a message to the message log and log file, which is related to a particular document.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <param name="includeInLog">True – writes the message to the log file, False – no.</param>
        /// <param name="document">The shortcut to the document.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteMessage"][4]/*'/>
        public void WriteMessage(string text, bool includeInLog, IQFDocumentBase document)
        {
            // Same document handling: a null or foreign document leaves the message untied.
            IQFDocumentInternal iqfDoc = document as IQFDocumentInternal;
            Obnevio.BatchProcessor.ComponentModel.IDocument doc = iqfDoc != null ? iqfDoc.ActualDocument : null;
            Obnevio.BatchProcessor.ComponentModel.OutputMessage message = new Obnevio.BatchProcessor.ComponentModel.OutputMessage(text, Obnevio.BatchProcessor.ComponentModel.OutputMessageType.Information, doc);
            WriteOutputMessage(message, includeInLog);
        }


        /// <summary>
        /// Writes a message only to the log file. This message will not be shown in the message log.
        /// </summary>
        /// <param name="text">Text to appear in the log file.</param>
        /// <include file='API.xml' path='API/Method[@name="WriteLogMessage"]/*'/>
        public void WriteLogMessage(string text)
        {
            // Sent to OutputViewer only, never to ProcessResults. When no viewer exists the
            // message is dropped.
            Obnevio.BatchProcessor.ComponentModel.OutputMessage message = new Obnevio.BatchProcessor.ComponentModel.OutputMessage(text, Obnevio.BatchProcessor.ComponentModel.OutputMessageType.Information);
            if (Obnevio.BatchProcessor.BPManager.Instance.OutputViewer != null)
                 Obnevio.BatchProcessor.BPManager.Instance.OutputViewer.AddMessage(message);   
        }


        /// <summary>
        /// Executes the user command.
        /// </summary>
        /// <param name="commandId">Command ID.</param>
        /// <include file='API.xml' path='API/Method[@name="ExecuteCommand"]/*'/>
        public void ExecuteCommand(string commandId)
        {
            // A missing category defaults to the empty string and user data to null.
            ExecuteCommand(commandId, null, string.Empty);
        }


        /// <summary>
        /// Executes the command according to the specified conditions.
        /// </summary>
        /// <param name="commandId">Command ID.</param>
        /// <param name="userData">The user data.</param>
        /// <include file='API.xml' path='API/Method[@name="ExecuteCommand"][2]/*'/>
        public void ExecuteCommand(string commandId, object userData)
        {
            ExecuteCommand(commandId, userData, string.Empty);
        }


        /// <summary>
        /// Executes the command according to the specified conditions.
        /// </summary>
        /// <param name="commandId">Command ID.</param>
        /// <param name="userData">The user data.</param>
        /// <param name="commandCategory">Command category.</param>
        /// <include file='API.xml' path='API/Method[@name="ExecuteCommand"][3]/*'/>
        public void ExecuteCommand(string commandId, object userData, string commandCategory)
        {
            // When the manager returns null for this category and id pair, nothing runs and no
            // error is reported to the script.
            Command command = BaseProject.CommandManager[commandCategory, commandId];
            if (command != null)
                command.Click(this, userData, Obnevio.Project.Design.CommandSource.API);
        }
        

        /// <summary>
        /// Shows the error message box with the specified text.
        /// </summary>
        /// <param name="error">The error message to show.</param>
        /// <include file='API.xml' path='API/Method[@name="ShowErrorBox"]/*'/>
        public void ShowErrorBox(string error)
        {
            Obnevio.BatchProcessor.BPManager.ShowErrorBox(error);
        }


        /// <summary>
        /// Shows the message box with the specified message. 
        /// </summary>
        /// <param name="message">The message text to display.</param>
        /// <include file='API.xml' path='API/Method[@name="ShowMessageBox"]/*'/>
        public void ShowMessageBox(string message)
        {
            Obnevio.BatchProcessor.BPManager.ShowMessageBox(message);
        }


        /// <summary>
        /// Shows the message box with the specified message and caption.
        /// </summary>
        /// <param name="message">The message text to display.</param>
        /// <param name="title">The caption.</param>
        /// <include file='API.xml' path='API/Method[@name="ShowMessageBox"][2]/*'/>
        public void ShowMessageBox(string message, string title)
        {
            Obnevio.BatchProcessor.BPManager.ShowMessageBox( message, title);
        }


        /// <summary>
        /// Displays the given exception in the QuickFields Log.
        /// </summary>
        ///<include file='API.xml' path='API/Method[@name="RecordException"]/*'/>
        public void RecordException(Exception exception)
        {
            RecordException(exception, false);
        }


        /// <summary>
        /// Displays the given exception in the QuickFields Log and in the message box if showErrorBox parameter is set to true. 
        /// </summary>
        /// <include file='API.xml' path='API/Method[@name="RecordException"][2]/*'/>
        public void RecordException(Exception exception, bool showErrorBox)
        {
            // The exception is always recorded. The box shows only its Message text, without the
            // stack trace.
            BaseProject.ShowErrorMessage(exception, true);
            if (showErrorBox)
                Obnevio.BatchProcessor.BPManager.ShowErrorBox(exception.Message);            
        }


        /// <summary>
        /// Shows both the message box and the error message with the specified message about the exception.
        /// </summary>
        /// <remarks>
        /// This function allows you to show the message box with exception information
        /// and to process the exception with standard QuickFields structures.
        /// </remarks>
        /// <include file='API.xml' path='API/Method[@name="ShowException"]/*'/>
        public void ShowException(string title, Exception exception, bool showErrorBox)
        {
            // Recording happens before the box, so the entry is logged even while the box waits
            // for the user.
            BaseProject.ShowErrorMessage(exception, true);
            if (showErrorBox)
                Obnevio.BatchProcessor.BPManager.ShowMessageBox(exception.Message, title, MessageBoxButtons.OK, MessageBoxIcon.Error); 
        }


        /// <summary>
        /// Convenience overload that passes false for includeLog.
        /// </summary>
        private void WriteOutputMessage(Obnevio.BatchProcessor.ComponentModel.OutputMessage message)
        {
            WriteOutputMessage(message, false);
        }

        /// <summary>
        /// Each message goes to up to two targets: the process results, and with includeLog the
        /// live viewer, the log WriteLogMessage writes to. A target that is null is skipped, so
        /// with neither present the message is dropped.
        /// </summary>
        private void WriteOutputMessage(Obnevio.BatchProcessor.ComponentModel.OutputMessage message, bool includeLog)
        {
            // The viewer can be absent, for example in a run without one, hence the check.
            if (includeLog && Obnevio.BatchProcessor.BPManager.Instance.OutputViewer != null)
                 Obnevio.BatchProcessor.BPManager.Instance.OutputViewer.AddMessage(message);   
            
            if (Obnevio.BatchProcessor.BPManager.Instance.ProcessResults != null)
                Obnevio.BatchProcessor.BPManager.Instance.ProcessResults.AddMessage(message);                  
        }

        /// <summary>
        /// To infinitely hold a reference to the object and keep it open, this method must be overridden and used to return null. 
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override object InitializeLifetimeService()
        {
            // A null lease keeps this remoted object alive for the life of its domain. Under the
            // default lease, a script holding the proxy could later have calls fail with a
            // RemotingException.
            return null;
        }	
    }
}
