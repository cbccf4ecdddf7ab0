/*
 * Holds one scan item entry: a type plus display text, built either from explicit text, tooltip
 * and child items or from one or more configuration items whose names form the text. The session
 * and document class flags look only at the first configuration item, while the multiple flag
 * counts all of them.
 */
using System.Collections.Generic;
using System.Linq;
using Obnevio.QuickFields.Configuration;
using Microsoft.Practices.Prism.Mvvm;

namespace Obnevio.QuickFields.ScanningModule.ViewModels
{
    public class ScanItemViewModel : BindableBase
    {
        public ScanItemViewModel(ScanItemType type, string text, string toolTip = null, IEnumerable<ScanItemViewModel> subItems = null)
        {
            Type = type;
            Text = text;
            ToolTip = toolTip;
            SubItems = subItems;
        }

        /// <summary>
        /// configItems must not be null, since Count and First are called on it; for two items
        /// named A and B the text becomes "A, B", and an empty sequence joins to an empty text.
        /// </summary>
        public ScanItemViewModel(ScanItemType type, IEnumerable<ConfigurationItem> configItems)
        {
            Type = type;
            ConfigItems = configItems;

            if (configItems.Count() == 1)
            {
                Text = configItems.First().Name;
            }
            else
            {
                IEnumerable<string> configItemNames = configItems.Select(item => item.Name);
                Text = string.Join(", ", configItemNames);
            }
        }

        public bool IsSession
        {
            get
            {
                return ConfigItem != null
                    && ConfigItem.ConfigurationType == ConfigurationType.Session;
            }
        }

        public bool IsDocumentClass
        {
            get
            {
                return ConfigItem != null
                    && ConfigItem.ConfigurationType == ConfigurationType.DocumentClass;
            }
        }

        /// <summary>
        /// True for any two or more items, whatever their configuration types; always false for
        /// items built with the text constructor, where ConfigItems stays null.
        /// </summary>
        public bool IsMultipleDocumentClasses
        {
             get
            {
                return ConfigItems != null
                    && ConfigItems.Count() > 1;
            }
        }

        public ScanItemType Type { get; private set; }
        public ConfigurationItem ConfigItem
        {
            get
            {
                if (ConfigItems == null)
                {
                    return null;
                }
                return ConfigItems.FirstOrDefault();
            }
        }
        public IEnumerable<ConfigurationItem> ConfigItems { get; private set; }
        public string Text { get; private set; }
        public string ToolTip { get; private set; }
        public IEnumerable<ScanItemViewModel> SubItems { get; private set; }
    }
}
