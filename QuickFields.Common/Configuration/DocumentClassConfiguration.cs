using System.Collections.Generic;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Application;

namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// A document class: how its pages are identified and processed, and the properties (name,
    /// folder, template, fields, tags) its documents get.
    /// </summary>
    public class DocumentClassConfiguration : ConfigurationData
    {
        public DocumentClassConfiguration(ConfigurationItem configuration)
            : base(configuration)
        {
            DocumentProperties = new DocumentProperties();
            DocumentClassCharacteristics = new ProcessingCharacteristics();
            SendingDocumentOptions = new SendingDocumentOptions();
            ReviewOptions = new ReviewOptions();
        }

        /// <summary>
        /// Identification processes (runtime process XML).
        /// </summary>
        public string IdentificationProcesses { get; set; }

        public string PageProcesses { get; set; }

        public string DocumentProcessses { get; set; }

        /// <summary>
        /// The field processes (lookups, verifications) run on the documents in the client.
        /// </summary>
        public string RevisionProcesses { get; set; }

        /// <summary>
        /// A fixed number of pages per document (0: documents are cut by identification).
        /// </summary>
        public int DocumentPageLength { get; set; }

        public bool HasEndPageIdentification { get; set; }

        public bool BypassIdentification { get; set; }

        public bool BypassEndPageIdentification { get; set; }

        public ProcessingCharacteristics DocumentClassCharacteristics { get; set; }

        public DocumentProperties DocumentProperties { get; set; }

        public bool UseFirstTokenForFields { get; set; }

        /// <summary>
        /// Whether documents get the session's running count token.
        /// </summary>
        public bool UsesCount { get; set; }

        public bool RequiresReview { get; set; }

        public ReviewOptions ReviewOptions { get; set; }

        public bool HasPostProcesses { get; set; }

        public bool RunPostProcessesAtStore { get; set; }

        public SendingDocumentOptions SendingDocumentOptions { get; set; }

        /// <summary>
        /// The repository connection of the class (null: none); its session key identifies the
        /// connection's session.
        /// </summary>
        public ConnectionStringParts ConnectionProfile { get; set; }
    }

    /// <summary>
    /// What a document of a class is stored as. Names, folders and values may hold tokens.
    /// </summary>
    public class DocumentProperties
    {
        public DocumentProperties()
        {
            Fields = new List<FieldDesign>();
            Tags = new List<TagDesign>();
            Template = new TemplateDesign();
        }

        public string DocumentName { get; set; }

        public string FolderPath { get; set; }

        public string Volume { get; set; }

        public TemplateDesign Template { get; set; }

        public List<FieldDesign> Fields { get; private set; }

        public List<TagDesign> Tags { get; private set; }
    }

    public class TemplateDesign
    {
        public TemplateDesign()
        {
            RequiredFields = new List<string>();
        }

        public string Name { get; set; }

        /// <summary>
        /// Names (lower case) of the fields the template requires.
        /// </summary>
        public List<string> RequiredFields { get; private set; }
    }

    public class SendingDocumentOptions
    {
        public string VersionComment { get; set; }
    }

    /// <summary>
    /// Who reviews the documents of a class; with RequireAll every listed reviewer must.
    /// </summary>
    public class ReviewOptions
    {
        public ReviewOptions()
        {
            Reviewers = new List<Reviewer>();
        }

        public bool RequireAll { get; set; }

        public List<Reviewer> Reviewers { get; private set; }
    }
}
