/*
 * Supplies the agent's Settings.xml from the base directory through SettingsReader, and reports
 * through a callback when no such file is found.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Obnevio.QuickFields.Agent.Runtime
{
    public class SettingsProvider : AgentDirectoryReaderBase<Settings>
    {
        private EventHandler noSettingsCallback;

        public SettingsProvider(EventHandler settingsNotFoundCallback)
            : base(AppInfo.BaseDirectory, "Settings.xml", SearchOption.TopDirectoryOnly)
        {
            noSettingsCallback = settingsNotFoundCallback;
        }

        public override IItemReader CreateReader()
        {
            var files = Files;
            // The callback fires only when the folder exists and holds no Settings.xml; a missing
            // folder gives null and no call. Files is read twice, so the folder is scanned again
            // for the reader.
            if (files != null && files.Length == 0)
            {
                var callback = noSettingsCallback;
                if (callback != null)
                {
                    callback(this, EventArgs.Empty);
                }
            }

            return new SettingsReader(Files);
        }

        protected override IEnumerator<Settings> CreateEnumerator(FileInfo[] files)
        {
            return new SettingsReader(files);
        }
    }

}
