namespace Obnevio.QuickFields.Agent.ComponentModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Serialization;

    using Helpers;
    using Runtime;

    /// <summary>
    /// Encapsulates the information stored in a QuickFields session file.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SessionReference : IExtensibleDataObject, Serialization.ILfSerializable
    {
        /// <summary>
        /// Gets the directory qualifier within the QuickFields Agent program files directory, where session references are stored.
        /// </summary>
        public const string Directory = "SessionReferences";

        /// <summary>
        /// Gets the file extension filter where session reference files are stored within the program files directory.
        /// </summary>
        public const string FileFilter = "*.xml";

        /// <summary>
        /// Gets the extension qualifier where session reference  files are stored within the program files directory.
        /// </summary>
        public const string Extension = ".xml";

        /// <summary>
        /// Where this session is stored on the file system
        /// </summary>
        [DataMember]
        private string sessionFilePath;

        /// <summary>
        /// The internal database id of this session
        /// </summary>
        [DataMember]
        private string sessionId;

        /// <summary>
        /// The name of this session as it's stored in repository
        /// </summary>
        [DataMember]
        private string sessionName;

        /// <summary>
        /// The reference name associated with this session
        /// </summary>
        [DataMember]
        private string name;

        /// <summary>
        /// The description of this session
        /// </summary>
        [DataMember]
        private string sessionDescription;

        /// <summary>
        /// Whether this session has been imported
        /// </summary>
        [DataMember]
        private bool importedSession;

        /// <summary>
        /// The password for this session, if one is specified.
        /// </summary>
        private SecureString sessionPassword;

        /// <summary>
        /// Holds members that data contract deserialization did not recognise. It is excluded from
        /// binary serialization.
        /// </summary>
        [NonSerialized]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private System.Runtime.Serialization.ExtensionDataObject theData;

        /// <summary>
        /// Gets or sets the value for the <see cref="ExtensionDataObject" /> used to store data converted from an older schema version.
        /// </summary>
        /// <remarks>
        /// This property is reserved for the underlying XML serialization/deserialization process
        /// and is not intended to be used directly from code.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public ExtensionDataObject ExtensionData
        {
            get { return theData; }
            set { theData = value; }
        }

        /// <summary>
        /// Gets or sets the path for the session file on disk.
        /// </summary>
        public string SessionFilePath
        {
            get { return this.sessionFilePath; }
            set { this.sessionFilePath = value; }
        }

        /// <summary>
        /// Gets or sets whether the session was imported
        /// </summary>
        public bool ImportedSession
        {
            get { return this.importedSession; }
            set { this.importedSession = value; }
        }

        /// <summary>
        /// Gets or sets the description as it exists in the repository
        /// </summary>
        public string SessionDescription
        {
            get { return this.sessionDescription; }
            set { this.sessionDescription = value; }
        }

        /// <summary>
        /// Gets or sets the session name as it exists in the repository
        /// </summary>
        public string SessionName
        {
            get { return this.sessionName; }
            set { this.sessionName = value; }
        }

        /// <summary>
        /// Gets or sets the session id as it exists in the repository.
        /// </summary>
        public string SessionId
        {
            get { return this.sessionId; }
            set { this.sessionId = value; }
        }

        /// <summary>
        /// Gets or sets the session password for this session
        /// </summary>
        public SecureString SessionPassword
        {
            get { return this.sessionPassword; }
            set { this.sessionPassword = value; }
        }

        /// <summary>
        /// Gets or sets the name of the session.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Reads the XML from the specified <see cref="XmlReader"/> and initializes the object accordingly.
        /// </summary>
        /// <param name="reader">The <see cref="XmlReader"/> to read the data from.</param>
        /// <param name="version">The version of the object being read from the <see cref="XmlReader"/>.</param>
        /// <param name="provider">The provider used to supplement the serialization process.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Nothing is read unless the reader is on a SessionReference start element.
            if (reader.Name == "SessionReference")
            {
                // All attributes are read here, before reader.Read() moves the reader off the
                // start element.
                this.name = reader.GetAttribute("Name");
                this.sessionId = reader.GetAttribute("SessionId");
                this.sessionName = reader.GetAttribute("SessionName");
                this.sessionDescription = reader.GetAttribute("Description");
                this.sessionFilePath = reader.GetAttribute("SessionPath");

                this.importedSession = reader.GetAttributeAsBoolean("Imported", false);

                // Moves to the SessionPassword child, which WriteXml always writes, even when
                // there is no password.
                reader.Read();
                // With no password, WriteXml closes SessionPassword with no content, so it comes
                // back as an empty element and maps back to null.
                if (reader.IsEmptyElement)
                {
                    this.sessionPassword = null;
                    // Skips the empty SessionPassword element so the reader lands on the
                    // SessionReference end tag.
                    reader.Read();
                }
                else
                {
                    // Moves into the password content before handing the reader to ReadXml.
                    reader.Read();
                    this.sessionPassword = new SecureString();
                    this.sessionPassword.ReadXml(reader);

                    // After the password is read, the reader is either already on the
                    // SessionPassword end tag or one node before it. Both positions are handled so
                    // the end tag is consumed exactly once.
                    if (reader.Name == "SessionPassword" && reader.NodeType == XmlNodeType.EndElement)
                    {
                        reader.ReadEndElement();
                    }
                    else
                    {
                        reader.Read();
                        reader.ReadEndElement();
                    }
                }

                // Closes the SessionReference element.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the content of the object into the specified <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> to write onto.</param>
        /// <param name="provider">The provider used to supplement the serialization process.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement("SessionReference");

            writer.WriteAttributeString("Name", this.name);
            writer.WriteAttributeString("SessionId", this.sessionId);
            writer.WriteAttributeString("SessionName", this.sessionName);

            writer.WriteAttributeString("Description", this.sessionDescription);
            writer.WriteAttributeString("SessionPath", this.sessionFilePath);

            writer.WriteAttributeString("Imported", this.importedSession);

            // ReadXml decides whether there is a password from the SessionPassword element, not
            // from this attribute.
            writer.WriteAttributeString("SessionIsSecure", this.sessionPassword != null);

            // This element is always written because ReadXml steps into it without checking its
            // name.
            writer.WriteStartElement("SessionPassword");
            if (this.sessionPassword != null)
            {
                this.sessionPassword.WriteXml(writer);
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Load the files into a SessionReference object
        /// </summary>
        /// <param name="file">The file to create a SessionReference object from.</param>
        /// <param name="reader">The XmlReader that will read the data from the session reference file.</param>
        /// <returns>The loaded SessionReference object.</returns>
        internal static SessionReference Create(FileInfo file, XmlReader reader)
        {
            SessionReference sessionReference = null;

            // A fresh reader has not moved yet, so it is advanced to the first SessionReference
            // element.
            if (reader.NodeType == XmlNodeType.None)
            {
                reader.ReadToFollowing("SessionReference");
            }

            // An empty or non-matching element yields null, and the reader is advanced one node so
            // a caller can continue reading.
            if (reader.Name == "SessionReference" && !reader.IsEmptyElement)
            {
                sessionReference = new SessionReference();
                sessionReference.ReadXml(reader, null, null);

                List<char> unrentableCharacters = new List<char>();
                unrentableCharacters.AddRange(Path.GetInvalidFileNameChars());
                unrentableCharacters.Add('.');
                // This requires a Name attribute, because GetAttribute returns null when the
                // attribute is missing.
                if (sessionReference.name.IndexOfAny(unrentableCharacters.ToArray()) >= 0)
                {
                    // The original name is logged before it is replaced.
                    AgentLogger.WriteInformation(Resources.SessionReferenceNameInvalid, file.Name, sessionReference.name);
                    // The name is replaced by the file name without its extension. For example,
                    // "Invoices.xml" gives "Invoices".
                    sessionReference.name = Path.GetFileNameWithoutExtension(file.Name);
                }
            }
            else
            {
                reader.Read();
            }

            return sessionReference;
        }
    }
}
