using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.Project;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    /// <summary>
    /// Represents an internal object model of a document.
    /// </summary>
    public class ObnevioDocumentData : ObnevioEntryData
    {
        /// <summary>
        /// Kept alongside the base class's copy because the base field is private and typed as
        /// EntryProperties, so document-only members such as Template, Volume and PageStore need
        /// this typed reference.
        /// </summary>
        DocumentProperties documentProperties;

        /// <summary>
        /// Constructs an instance of <see cref="ObnevioDocumentData"/>.
        /// </summary>
        /// <param name="documentProperties">The internal <see cref="DocumentProperties"/> object.</param>
        public ObnevioDocumentData(DocumentProperties documentProperties) : base(documentProperties)
        {
            this.documentProperties = documentProperties;
        }

        /// <summary>
        /// Constructs an instance of <see cref="ObnevioDocumentData"/>.
        /// </summary>
        /// <param name="name">The name of the document.</param>
        /// <param name="path">The full path of the document.</param>
        /// <param name="template">The name of the template.</param>
        /// <param name="volume">The name of the volume.</param>
        /// <param name="id">The ID of the document.</param>
        /// <param name="pageCount">The stored page count of the document.</param>
        /// <param name="guid">The GUID of the document.</param>
        public ObnevioDocumentData(string name, string path, string template, string volume, int id, int pageCount, string guid) :
            base(name, path, id, guid)
        {
            // A second DocumentProperties is built here, separate from the one the base
            // constructor creates, so Name, Id and Path are set on both objects; the base copy
            // alone holds the GUID.
            documentProperties = new DocumentProperties();
            documentProperties.Name = name;
            documentProperties.Id = id;

            documentProperties.Path = path;
            // Template and Volume are set to fresh objects, so HasVolume is true even for an empty
            // volume name, and HasTemplate then depends only on IsEmptyTemplate.
            documentProperties.Template = new Obnevio.BatchProcessor.ComponentModel.TemplateProperties();
            ((ObnevioItemProperties)documentProperties.Template).Name = template;

            documentProperties.Volume = new VolumeProperties();
            ((ObnevioItemProperties)documentProperties.Volume).Name = volume;
            // This assumes PageStore is created by the DocumentProperties constructor; a null
            // PageStore would throw here.
            documentProperties.PageStore.StoredPageCount = pageCount;
        }
        /// <summary>
        /// Gets the parent path of this document.
        /// </summary>
        public string Parent
        {
            get
            {
                // Path.GetDirectoryName returns null for a null path or a root path, and throws on
                // a path with invalid characters.
                return Path.GetDirectoryName(documentProperties.Path);
            }
        }

        /// <summary>
        /// Gets the page count of this document.
        /// </summary>
        public int StoredPageCount
        {
            get { return documentProperties.PageStore.StoredPageCount; }
        }

        /// <summary>
        /// Determines if this document has a volume.
        /// </summary>
        public bool HasVolume
        {
            get
            {
                return documentProperties.Volume != null;
            }
        }

        /// <summary>
        /// Determines if this document has a non-empty template.
        /// </summary>
        public bool HasTemplate
        {
            get
            {
                // An empty template counts as no template, so TemplateName gives an empty string
                // and TemplateId gives -1 in that case.
                return documentProperties.Template != null && documentProperties.Template.IsEmptyTemplate == false;
            }
        }

        /// <summary>
        /// Gets the template name of this document.
        /// </summary>
        public string TemplateName
        {
            get
            {
                if (HasTemplate)
                {
                    return ((ObnevioItemProperties)documentProperties.Template).Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the template ID of this document.
        /// </summary>
        public int TemplateId
        {
            get
            {
                if (HasTemplate)
                {
                    return ((ObnevioItemProperties)documentProperties.Template).Id;
                }
                else
                {
                    // The value -1 means "no template", as distinct from any real ID.
                    return -1;
                }
            }
        }

        /// <summary>
        /// Gets the volume name of this document.
        /// </summary>
        public string VolumeName
        {
            get
            {
                if (HasVolume)
                {
                    return ((ObnevioItemProperties)documentProperties.Volume).Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the volume ID of this document.
        /// </summary>
        public int VolumeId
        {
            get
            {
                if (HasVolume)
                {
                    return ((ObnevioItemProperties)documentProperties.Volume).Id;
                }
                else
                {
                    // The value -1 means "no volume", matching TemplateId.
                    return -1;
                }
            }
        }
    }

    /// <summary>
    /// Represents an internal object model of a Obnevio entry.
    /// </summary>
    public class ObnevioEntryData : MarshalByRefObject
    {
        /// <summary>
        /// When built through the public constructor this is a DocumentProperties object, even for
        /// an entry that is not a document.
        /// </summary>
        EntryProperties entryProperties;

        internal ObnevioEntryData(EntryProperties documentProperties)
        {
            entryProperties = documentProperties;
        }

        /// <summary>
        /// Constructs an instance of <see cref="ObnevioEntryData"/>.
        /// </summary>
        /// <param name="name">The name of the entry.</param>
        /// <param name="fullpath">The full path of the entry.</param>
        /// <param name="id">The ID of the entry.</param>
        /// <param name="guid">The GUID of the entry.</param>
        public ObnevioEntryData(string name, string fullpath, int id, string guid)
        {
            entryProperties = new DocumentProperties();
            entryProperties.Name = name;
            entryProperties.Id = id;
            entryProperties.Path = fullpath;
            entryProperties.EntryGuid = guid;
        }

        /// <summary>
        /// Gets the name of the entry.
        /// </summary>
        public string Name
        {
            get { return entryProperties.Name; }
        }

        /// <summary>
        /// Gets the ID of the entry.
        /// </summary>
        public int ID
        {
            get { return entryProperties.Id; }
        }

        /// <summary>
        /// Gets the full path of the entry.
        /// </summary>
        public string FullPath
        {
            get { return entryProperties.Path; }
        }

        /// <summary>
        /// Gets the GUID of the entry.
        /// </summary>
        public string EntryGuid
        {
            get { return entryProperties.EntryGuid; }
        }

        /// <summary>
        /// Obtains a lifetime service object to control the lifetime policy for this instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override object InitializeLifetimeService()
        {
            // Returning null gives this remoting object an unlimited lease, so a proxy held by a
            // script never expires; it stays alive until its AppDomain unloads.
            return null;
        }
    }
}
