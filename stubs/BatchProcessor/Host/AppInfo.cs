// Stands in for the batch-processing designer: AppInfo, where the designer keeps its settings.
using System;
using System.IO;

namespace Obnevio.BatchProcessor
{
    public class AppInfo
    {
        public string SettingsPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obnevio", "Quick Fields");
    }
}
