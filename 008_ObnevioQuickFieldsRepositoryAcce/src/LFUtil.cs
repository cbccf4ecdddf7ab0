using System;
using System.Linq;
using System.Text;
using Obnevio.RepositoryAccess;
using Conn = Obnevio.QuickFields.Connection;
using QF = Obnevio.QuickFields.Connection.Models.Application;

namespace Obnevio.QuickFields.RepositoryAccess
{
    /// <summary>
    /// Helper class for Obnevio operations.
    /// </summary>
    public class LFUtil
    {
        /// <summary>
        /// Method to create a folder in the repo.
        /// </summary>
        /// <param name="path">The path where the parent folder of the new folder will be created.</param>
        /// <param name="volume">The volume the folder will be created in.</param>
        /// <param name="option">An option for what to do when the same file is found in the folder.</param>
        /// <param name="session">A session object to send the Folder creation request.</param>
        /// <returns>Returns the id of the created folder.</returns>
        public static int CreateFolders(string path, string volume, EntryNameOption option, Session session)
        {
            // A path that is empty or only whitespace is rejected.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException();
            }

            // Remove whitespace at the beginning or end of the path
            path = path.Trim();

            // The root path alone creates nothing and returns -1.
            if (path.Length == 1 && path == "\\")
            {
                return -1;
            }

            string divider = "\\";
            int charIndex = 0;
            int endIndex = path.Length;
            StringBuilder structure = new StringBuilder();

            // A leading backslash is kept, so each prefix is built as a rooted path.
            if (path[0] == '\\')
            {
                structure.Append(divider);
                charIndex++;
            }

            FolderInfo folderInfo;
            int id = -1;

            // Each pass extends the prefix by one path segment and makes sure that folder exists.
            // For example, "\A\B" checks "\A" and then "\A\B". The id of the last segment is
            // returned.
            while (charIndex < endIndex)
            {
                while (charIndex < endIndex)
                {
                    if (path[charIndex] == '\\')
                    {
                        break;
                    }
                    structure.Append(path[charIndex]);
                    charIndex++;
                }

                string structureString = structure.ToString();

                try
                {
                    folderInfo = Folder.GetFolderInfo(structureString, session);
                    id = folderInfo.Id;
                }
                catch
                {
                    folderInfo = null;
                }

                if (folderInfo == null)
                {
                    try
                    {
                        id = Folder.Create(structureString, volume, option, session);
                    }
                    catch (DuplicateObjectException)
                    {
                        try
                        {
                            folderInfo = Folder.GetFolderInfo(structureString, session);
                            id = folderInfo.Id;
                        }
                        catch
                        {
                            folderInfo = null;
                        }
                    }
                }

                // The divider is appended only when more of the path follows. A trailing backslash
                // leads to one extra pass on the same prefix plus a divider.
                if (charIndex < endIndex)
                {
                    structure.Append(divider);
                    charIndex++;
                }
            }
            return id;
        }

        /// <summary>
        /// A helper method to get a template object for the Application.Template model from a templateInfo object.
        /// </summary>
        /// <param name="templateInfo">The templateInfo object to build a template out of.</param>
        public static QF.Template LoadTemplate(TemplateInfo templateInfo)
        {
            if (templateInfo == null)
            {
                return null;
            }
            // Templates are mapped as read-only, with CanModify set to false, and keep only their
            // field ids.
            return new QF.Template
            {
                Id = templateInfo.Id,
                Name = templateInfo.Name,
                Description = templateInfo.Description,
                CanRead = true,
                CanModify = false,
                Fields = templateInfo.Fields.Select(x => x.Id).ToList(),
            };
        }

        /// <summary>
        /// A helper method to get the MVField object from a FieldInfo object.
        /// </summary>
        /// <param name="fieldInfo">The FieldInfo object to build the Field out of.</param>
        public static QF.Field LoadField(FieldInfo fieldInfo)
        {
            if (fieldInfo == null)
            {
                return null;
            }
            // Fields are mapped as readable and modifiable.
            QF.Field field = new QF.Field
            {
                Id = fieldInfo.Id,
                Name = fieldInfo.Name,
                Description = fieldInfo.Description,
                Type = fieldInfo.FieldType,
				Size = fieldInfo.Length,
                DefaultValue = fieldInfo.DefaultValue,
                Required = fieldInfo.IsRequired,
                MultiValue = fieldInfo.IsMultiValue,
                Regex = fieldInfo.Constraint,
                RegexErrorMsg = fieldInfo.ConstraintError,
                Format = fieldInfo.Format,
                CanRead = true,
                CanModify = true,
                ListValues = fieldInfo.GetItemList(),
                IsIndexed = fieldInfo.IsIndexed
            };

            return field;
        }

        /// <summary>
        /// A helper method to build a Tag object out of a TagInfo obejct.
        /// </summary>
        /// <param name="tagInfo">The object to build the Tag object out of.</param>
        public static QF.Tag LoadTag(TagInfo tagInfo)
        {
            if (tagInfo == null)
            {
                return null;
            }

            return new Conn.Models.Application.Tag
            {
                Id = tagInfo.Id,
                Name = tagInfo.Name,
                Description = tagInfo.Description,
                Watermark = tagInfo.WatermarkText,
                IsSecure = tagInfo.IsSecure
            };
        }
    }
}
