using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Obnevio.QuickFields.Connection;

namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// A session: pre-processing, the document classes pages are identified as, what happens to
    /// unidentified documents, storage, and the variables kept between runs.
    /// </summary>
    public class SessionConfiguration : ConfigurationData
    {
        public SessionConfiguration(ConfigurationItem configuration)
            : base(configuration)
        {
            DocumentClasses = new List<DocumentClassConfiguration>();
            SessionVariables = new List<SessionVariable>();
            UnidentifedDocumentSettings = new UnidentifiedDocumentSettings();
            PreProcessingCharacteristics = new ProcessingCharacteristics();
            StorageMethod = new StorageMethod();
        }

        /// <summary>
        /// Where the session's variables are kept between runs, one file per context.
        /// </summary>
        public static string SessionVariablesDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obnevio", "Quick Fields", "SessionVariables");

        /// <summary>
        /// Identifies the session's runtime context (and its saved variables); the item's ID unless set.
        /// </summary>
        public string ContextID
        {
            get { return contextID ?? Configuration?.ID; }
            set { contextID = value; }
        }

        private string contextID;

        public string PreProcesses { get; set; }

        public ProcessingCharacteristics PreProcessingCharacteristics { get; set; }

        public List<DocumentClassConfiguration> DocumentClasses { get; private set; }

        public List<SessionVariable> SessionVariables { get; private set; }

        public UnidentifiedDocumentSettings UnidentifedDocumentSettings { get; set; }

        public StorageMethod StorageMethod { get; set; }

        /// <summary>
        /// Takes over the values of the given variables (matched by name and class), adding new ones.
        /// </summary>
        public void UpdateSessionVariables(IEnumerable<SessionVariable> variables)
        {
            foreach (SessionVariable variable in variables)
            {
                SessionVariable existing = SessionVariables.FirstOrDefault(v => v.Name == variable.Name && v.DocumentClass == variable.DocumentClass);
                if (existing != null)
                {
                    existing.Value = variable.Value;
                }
                else
                {
                    SessionVariables.Add(new SessionVariable(variable.Name, variable.Value, variable.DocumentClass));
                }
            }
        }

        /// <summary>
        /// Saves the variables of a session context, merged over those saved before.
        /// </summary>
        public static void SaveSessionVariables(IEnumerable<SessionVariable> variables, string contextID)
        {
            List<SessionVariable> saved = LoadSessionVariables(contextID).ToList();
            foreach (SessionVariable variable in variables)
            {
                saved.RemoveAll(v => v.Name == variable.Name && v.DocumentClass == variable.DocumentClass);
                saved.Add(variable);
            }
            Directory.CreateDirectory(SessionVariablesDirectory);
            using (Stream stream = File.Create(GetVariablesFile(contextID)))
            {
                new XmlSerializer(typeof(List<SessionVariable>)).Serialize(stream, saved);
            }
        }

        /// <summary>
        /// The variables saved for a session context (none when nothing was saved).
        /// </summary>
        public static IEnumerable<SessionVariable> LoadSessionVariables(string contextID)
        {
            string file = GetVariablesFile(contextID);
            if (!File.Exists(file))
            {
                return Enumerable.Empty<SessionVariable>();
            }
            using (Stream stream = File.OpenRead(file))
            {
                return (List<SessionVariable>)new XmlSerializer(typeof(List<SessionVariable>)).Deserialize(stream);
            }
        }

        private static string GetVariablesFile(string contextID)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                contextID = contextID.Replace(c, '_');
            }
            return Path.Combine(SessionVariablesDirectory, contextID + ".xml");
        }
    }

    /// <summary>
    /// What documents that match no class get, when the session configures them.
    /// </summary>
    public class UnidentifiedDocumentSettings
    {
        public bool IsConfigured { get; set; }

        public string DocumentName { get; set; }

        public string FolderPath { get; set; }

        public string Template { get; set; }

        public string Volume { get; set; }
    }
}
