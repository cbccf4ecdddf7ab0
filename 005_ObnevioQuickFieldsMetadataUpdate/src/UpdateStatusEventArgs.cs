/*
 * Event data for one update status report: the UpdateContext involved, a message text and an
 * integer progress value, all settable after construction.
 */
using System;

namespace Obnevio.QuickFields.MetadataUpdater
{
    public class UpdateStatusEventArgs : EventArgs
    {
        public UpdateStatusEventArgs(UpdateContext item, string message, int progress)
        {
            this.Item = item;
            this.Message = message;
            this.Progress = progress;
        }

        public UpdateContext Item { get; set; }

        public string Message { get; set; }

        public int Progress { get; set; }
    }
}
