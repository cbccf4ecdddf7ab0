using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;

namespace Obnevio.QuickFields.ScanningModule.PostProcessing
{
    /// <summary>
    /// Holds the post-processing groups parsed once from XML, plus the tokens for the next run.
    /// Running is delegated to the post-processing service.
    /// </summary>
    public class PostProcessingRunner
    {
        /// <summary>
        /// List of groups and group actions to run
        /// </summary>
        private List<PostProcessingGroup> groups;

        /// <summary>
        /// Tokens to be resolved during post processing
        /// </summary>
        private TokenResolver tokenResolver;

        private ILFCEPostProcessingService postProcessingService;

        /// <summary>
        /// Constructs an instance of the post processing runner class
        /// </summary>
        /// <param name="postProcessingXml"></param>
        public PostProcessingRunner(string postProcessingXml, ILFCEPostProcessingService postProcessingService)
        {
            this.postProcessingService = postProcessingService;
            groups = new List<PostProcessingGroup>();
            ParseXml(postProcessingXml);
        }

        /// <summary>
        /// Runs the preconfigured post processing.
        /// </summary>
        /// <param name="rawType">Custom ItemType of the scanned file, 0 to ignore file type.</param>
        /// <param name="originalEntryID">Filesystem entry of the scanned document, null if no file is created.</param>
        /// <param name="resolvedEntryID">EntryID containing the scanned document. QuickFields 10 does not yet support filesystem documents, Obnevio documents must be resolved.</param>
        /// <param name="connString">Connection string to Obnevio Repository</param>
        public void Run(int rawType, int originalEntryID, int resolvedEntryID, SecureString connString)
        {
            // tokenResolver stays null until ClearTokens is called. ClearTokens must therefore run
            // before AddToken, and usually before Run.
            postProcessingService.RunGroupActions(groups, rawType, originalEntryID, resolvedEntryID, connString, tokenResolver);
        }

        /// <summary>
        /// Clear the token resolver
        /// </summary>
        public void ClearTokens()
        {
            // Replaces the resolver rather than emptying it, so tokens from the previous document
            // never carry over.
            tokenResolver = new TokenResolver();
        }

        /// <summary>
        /// Add token to the tokenResolver to be resolved on the next Run call.
        /// </summary>
        /// <param name="tokenName"></param>
        /// <param name="tokenValue"></param>
        public void AddToken(string tokenName, string tokenValue)
        {
            tokenResolver.AddToken(tokenName, tokenValue);
        }

        /// <summary>
        /// Runs all groups that should be run for the given itemType.
        /// </summary>
        /// <param name="rawType">Custom ItemType of the scanned file, 0 to ignore file type.</param>
        /// <param name="originalEntryID">Filesystem entry of the scanned document, null if no file is created.</param>
        /// <param name="resolvedEntryID">EntryID containing the scanned document. QuickFields 10 does not yet support filesystem documents, Obnevio documents must be resolved.</param>
        /// <param name="connString">Connection string to Obnevio Repository</param>
        private void RunGroupActions(int rawType, int originalEntryID, int resolvedEntryID, SecureString connString)
        {
            // Each group runs in its own try block, so one failing group does not stop the later
            // groups.
            foreach (PostProcessingGroup group in groups)
            {
                try
                {
                    if (group.ShouldRun(rawType))
                    {
                        group.Run(originalEntryID, resolvedEntryID, connString, tokenResolver);
                    }
                }
                catch (Exception ex) { ex.HandleProcessingException(); }
            }
        }

        /// <summary>
        /// Parses the xml to get the group actions and their Ids.
        /// </summary>
        /// <param name="postProcessingXml">XML that contains the post processing information</param>
        private void ParseXml(string postProcessingXml)
        {
            if (!String.IsNullOrEmpty(postProcessingXml))
            {
                try
                {
                    XmlReaderSettings readSettings = new XmlReaderSettings();
                    readSettings.IgnoreWhitespace = true;
                    // Character checking is off, so text holding characters that are not valid XML
                    // is read instead of rejected.
                    readSettings.CheckCharacters = false;
                    readSettings.IgnoreComments = true;
                    using (StringReader sr = new StringReader(postProcessingXml))
                    {
                        using (XmlReader xmlReader = XmlReader.Create(sr, readSettings))
                        {
                            // Groups must be the direct children of the first
                            // PostProcessingGroupCollection element. An empty or missing
                            // collection leaves the list empty.
                            if (xmlReader.ReadToFollowing("PostProcessingGroupCollection"))
                            {
                                if (!xmlReader.IsEmptyElement)
                                {
                                    xmlReader.Read();
                                    // The loop relies on PostProcessingGroup.ReadXml advancing the
                                    // reader past each group. If it does not, the same element is
                                    // read forever.
                                    while (xmlReader.Name == "PostProcessingGroup")
                                    {
                                        PostProcessingGroup ppGroup = new PostProcessingGroup(postProcessingService);
                                        ppGroup.ReadXml(xmlReader);
                                        groups.Add(ppGroup);
                                    }
                                    // Any parse error is handled, and the groups already read are
                                    // kept, so a half-read document gives a partial list.
                                    xmlReader.ReadEndElement();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) { ex.HandleProcessingException(); }
            }
        }
    }
}
