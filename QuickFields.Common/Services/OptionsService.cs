/*
 * Keeps user options as category/name values laid over built-in defaults and stored in options.xml
 * in the settings folder. The constructor fills the defaults and starts from a clone of them.
 * LoadOptions replaces the current set with a fresh clone of the defaults overlaid by the file,
 * and SaveOptions writes every current key back. Values are written in invariant culture and read
 * back by converting to the type of the matching default.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// The user's options over their defaults, kept in options.xml in the settings folder. A value
    /// read from the file takes the type of its default (bool, string, an option's enum).
    /// </summary>
    public class OptionsService : IOptionsService
    {
        private readonly IDirectoryService directoryService;
        /// <summary>
        /// Not modified by this class after the constructor; loading starts from a clone of it.
        /// </summary>
        private readonly OptionsValueSet defaultOptions;
        /// <summary>
        /// The live values: LoadOptions replaces the whole set, while SetOptions and SetOption
        /// change it in place.
        /// </summary>
        private OptionsValueSet options;

        public OptionsService(IDirectoryService directoryService)
        {
            this.directoryService = directoryService;
            defaultOptions = new OptionsValueSet();
            foreach (string prompt in new[]
            {
                "ConfirmWhenStoringDocuments", "ConfirmWhenStoringDocumentsWithErrors", "ConfirmWhenDeletingDocuments",
                "ConfirmWhenReprocessingDocuments", "ConfirmWhenClosingAppWhileScanning", "ConfirmWhenDeletingWorkspace",
                "ConfirmWhenClosingWorkspaceWithDocuments", "ConfirmWhenStoppingScanning", "ConfirmWhenConfigurationUpdated",
                "ConfirmWhenDeletingPages"
            })
            {
                // Every confirmation prompt is on by default.
                defaultOptions["Prompts", prompt] = true;
            }
            defaultOptions["Prompts", "EmptyDocumentBehavior"] = EmptyDocumentBehavior.Ask;
            defaultOptions["Revision", "FocusBehaviorOnDocumentSelection"] = FocusBehaviorOnDocumentSelection.CurrentField;
            defaultOptions["Revision", "SelectionBehaviorOnDocumentSplit"] = SelectionBehaviorOnDocumentSplit.KeepSelectionOnSplit;
            defaultOptions["Startup", "HasDefaultWorkspace"] = false;
            defaultOptions["Startup", "DefaultWorkspace"] = null;
            defaultOptions["QuickFieldsServer", "ServerAddress"] = null;
            // Options start as a clone of the defaults, so the service answers before LoadOptions
            // runs.
            options = defaultOptions.Clone();
        }

        public OptionsValueSet DefaultOptions
        {
            get { return defaultOptions; }
        }

        private string OptionsFile
        {
            get { return Path.Combine(directoryService.SettingsDirectory, "options.xml"); }
        }

        /// <summary>
        /// The defaults, overwritten by what the file holds (no file: the defaults).
        /// </summary>
        public void LoadOptions()
        {
            var loaded = defaultOptions.Clone();
            if (File.Exists(OptionsFile))
            {
                foreach (XElement option in XElement.Load(OptionsFile).Elements("Option"))
                {
                    string category = (string)option.Attribute("Category");
                    string name = (string)option.Attribute("Name");
                    // A Null attribute gives null whatever the text. Otherwise the text takes the
                    // default's type, e.g. "False" under a bool default becomes false, and keys
                    // without a default stay strings. An unknown enum name makes Enum.Parse throw,
                    // and the earlier options stay in place.
                    loaded[category, name] = option.Attribute("Null") != null ? null : ConvertValue(option.Value, defaultOptions[category, name]?.GetType());
                }
            }
            options = loaded;
        }

        public void SaveOptions()
        {
            // The settings folder is created first; CreateDirectory does nothing when it already
            // exists.
            Directory.CreateDirectory(directoryService.SettingsDirectory);
            new XElement("Options", options.Keys.Select(key =>
            {
                // In each key, Key is the category and Value the option name.
                object value = options[key.Key, key.Value];
                // A null value gets a Null attribute and no text, so it reads back as null rather
                // than an empty string.
                return new XElement("Option",
                    new XAttribute("Category", key.Key),
                    new XAttribute("Name", key.Value),
                    value == null ? new XAttribute("Null", true) : null,
                    value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
            })).Save(OptionsFile);
        }

        public OptionsValueSet GetOptions()
        {
            // Callers get a clone rather than the live set.
            return options.Clone();
        }

        public void SetOptions(OptionsValueSet values)
        {
            // Only the keys present in the given set are overwritten, and all others keep their
            // values.
            foreach (var key in values.Keys)
            {
                options[key.Key, key.Value] = values[key.Key, key.Value];
            }
        }

        /// <summary>
        /// The option's value; an option never set nor defaulted reads as the type's default.
        /// </summary>
        public T GetOption<T>(string category, string name)
        {
            object value = options[category, name];
            if (value == null)
            {
                return default(T);
            }
            // A value of another type goes through invariant text, e.g. a stored string "True"
            // read as bool gives true; a failed conversion throws.
            return value is T ? (T)value : (T)ConvertValue(Convert.ToString(value, CultureInfo.InvariantCulture), typeof(T));
        }

        public void SetOption<T>(string category, string name, T value)
        {
            options[category, name] = value;
        }

        private static object ConvertValue(string text, Type type)
        {
            if (type == null || type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
