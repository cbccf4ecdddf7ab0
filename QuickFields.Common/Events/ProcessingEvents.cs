using System;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Events
{
    /// <summary>Scanning of a batch started; the payload is the batch ID.</summary>
    public class ScanningStartedEvent : PubSubEvent<string> { }

    public class ScanningStoppedEvent : PubSubEvent<object> { }

    /// <summary>The scan engine delivered a page.</summary>
    public class PageScannedEvent : PubSubEvent<Page> { }

    /// <summary>The scan engine delivered a whole document (for example an electronic one).</summary>
    public class DocumentScannedEvent : PubSubEvent<Document> { }

    public class ProcessingStartedEvent : PubSubEvent<object> { }

    public class ProcessingCompletedEventArgs : EventArgs
    {
        public ProcessingCompletedEventArgs(int pagesProcessed, int documentsCreated, int pagesPerMinute)
        {
            PagesProcessed = pagesProcessed;
            DocumentsCreated = documentsCreated;
            PagesPerMinute = pagesPerMinute;
        }

        public int PagesProcessed { get; private set; }

        public int DocumentsCreated { get; private set; }

        public int PagesPerMinute { get; private set; }
    }

    public class ProcessingCompletedEvent : PubSubEvent<ProcessingCompletedEventArgs> { }

    /// <summary>
    /// The data of a processing configuration (a document class or a session) was loaded.
    /// </summary>
    public class ConfigurationDataLoadedEventArgs : EventArgs
    {
        public ConfigurationDataLoadedEventArgs(ConfigurationData data)
        {
            Data = data;
        }

        public ConfigurationData Data { get; private set; }

        public bool IsDocumentClassData => Data is DocumentClassConfiguration;
    }

    public class ConfigurationDataLoadedEvent : PubSubEvent<ConfigurationDataLoadedEventArgs> { }

    /// <summary>The current processing configurations changed.</summary>
    public class ProcessingConfigurationsUpdatedEvent : PubSubEvent<object> { }

    public class LogMessageEventArgs : EventArgs
    {
        public LogMessageEventArgs(string batchID, Document document, LogMessage message)
        {
            BatchID = batchID;
            Document = document;
            Message = message;
        }

        public string BatchID { get; private set; }

        public Document Document { get; private set; }

        public LogMessage Message { get; private set; }
    }

    public class LogMessageEvent : PubSubEvent<LogMessageEventArgs> { }

    public class StatusUpdateEventArgs : EventArgs
    {
        /// <summary>Clears the status.</summary>
        public StatusUpdateEventArgs()
        {
        }

        public StatusUpdateEventArgs(string message, bool isBusy)
        {
            Message = message;
            IsBusy = isBusy;
        }

        /// <summary>A status with progress: current of total done.</summary>
        public StatusUpdateEventArgs(string message, int current, int total)
        {
            Message = message;
            IsBusy = true;
            Current = current;
            Total = total;
        }

        public int Current { get; private set; }

        public int Total { get; private set; }

        public string Message { get; private set; }

        public bool IsBusy { get; private set; }
    }

    public class StatusUpdateEvent : PubSubEvent<StatusUpdateEventArgs> { }
}

namespace Obnevio.QuickFields.Events
{
    public class OpenApplicationConfigurationEventArgs : System.EventArgs
    {
        /// <param name="isSaveAs">True when the open configuration was only saved under a new identity (its documents stay).</param>
        public OpenApplicationConfigurationEventArgs(ApplicationConfiguration newConfiguration, bool isSaveAs = false)
        {
            NewConfiguration = newConfiguration;
            IsSaveAs = isSaveAs;
        }

        public ApplicationConfiguration NewConfiguration { get; private set; }

        public bool IsSaveAs { get; private set; }
    }

    /// <summary>An application configuration (workspace, session, batch) was opened.</summary>
    public class OpenApplicationConfigurationEvent : PubSubEvent<OpenApplicationConfigurationEventArgs> { }

    /// <summary>The current application configuration was closed; the payload is the closed one.</summary>
    public class CloseApplicationConfigurationEvent : PubSubEvent<WorkspaceConfiguration> { }
}
