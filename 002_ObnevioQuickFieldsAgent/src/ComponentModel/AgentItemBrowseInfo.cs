using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Obnevio.QuickFields.Agent.ComponentModel;

namespace Obnevio.QuickFields.Agent.ComponentModel
{
    /// <summary>
    /// Contains information about items that were browsed through the agent.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public sealed class AgentItemBrowseInfo :IExtensibleDataObject
    {
        /// <summary>
        /// Each of these fields is a data contract member, so renaming one changes the wire format.
        /// </summary>
        [DataMember()]
        private string name;

        [DataMember()]
        private DateTime createDate;

        [DataMember()]
        private DateTime modifiedDate;

        [DataMember()]
        private AgentItemBrowseType type;

        [DataMember()]
        private long size;

        [DataMember()]
        private string label;

        [DataMember()]
        private AgentItemBrowseInfo[] children;

        /// <summary>
        /// Extension data keeps members unknown to this version so that they survive a round trip.
        /// </summary>
        [NonSerialized()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private ExtensionDataObject theData;

        /// <summary>
        /// Used to create this object when the user is viewing the local drives
        /// </summary>
        internal AgentItemBrowseInfo(AgentItemBrowseInfo[] children)
        {
            name = string.Empty;
            type = AgentItemBrowseType.MyComputer;
            label = string.Empty;
            this.children = children;
        }

        /// <summary>
        /// Used to create this object when the file is a file
        /// </summary>
        internal AgentItemBrowseInfo(FileInfo file)
        {
            name = file.Name;
            size = file.Length;
            createDate = file.CreationTimeUtc;
            modifiedDate = file.LastWriteTimeUtc;
            type = AgentItemBrowseType.Session;
            // Label is the file name minus its extension, so "Survey.qfx" shows as "Survey".
            this.label = Path.GetFileNameWithoutExtension(file.Name);
        }


        /// <summary>
        /// Used to create this object when the file is a directory
        /// </summary>
        internal AgentItemBrowseInfo(DirectoryInfo directory)
        {
            // A folder is identified by its full path, so the client can pass the name straight
            // back to Create to open it, while the label holds only the last segment.
            this.name = directory.FullName;
            this.size = 0;
            this.createDate = directory.CreationTimeUtc;
            this.modifiedDate = directory.LastWriteTimeUtc;
            this.type = AgentItemBrowseType.Folder;
            this.label = directory.Name;
        }

        /// <summary>
        /// Used to create this object when the file is a drive
        /// </summary>
        internal AgentItemBrowseInfo(DriveInfo logicalDrive)
        {
            name = logicalDrive.RootDirectory.Name;
            type = AgentItemBrowseType.LogicalDrive;
            // TotalSize throws if the drive is not ready; Create catches UnauthorizedAccessException
            // and IOException around this constructor.
            size = logicalDrive.TotalSize;
            label = logicalDrive.VolumeLabel;

            if (string.IsNullOrEmpty(label))
            {
                label = name;
            }
            else
            {
                // With a volume label "Data" on root "C:\", the label becomes "Data (C:)"; without
                // a volume label it stays "C:\".
                label = string.Format("{0} ({1})", label, name.Replace("\\", string.Empty));
            }
        }

        /// <summary>
        /// Children are attached after the folder entry is built, because they are only gathered
        /// once its subfolders and files have been listed.
        /// </summary>
        internal void SetChildren(AgentItemBrowseInfo[] children)
        {
            this.children = children;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public ExtensionDataObject ExtensionData
        {
            get { return theData; }
            set { theData = value; }
        }

        public AgentItemBrowseType Type
        {
            get { return type; }
        }

        public static AgentItemBrowseInfo Create(string pathToOpen)
        {
            // if nothing is passed in we assume the user wants to browse all the drives
            if (string.IsNullOrEmpty(pathToOpen))
            {
                DriveInfo[] drives = DriveInfo.GetDrives();
                List<AgentItemBrowseInfo> list = new List<AgentItemBrowseInfo>();
                foreach (DriveInfo drive in drives)
                {
                    try
                    {
                        // Ignore non-fixed drives for now.
                        if (drive.DriveType == DriveType.Fixed)
                        {
                            AgentItemBrowseInfo driveInfo = new AgentItemBrowseInfo(drive);
                            list.Add(driveInfo);
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    catch (IOException)
                    {
                    }
                }

                // The drive list is returned as the children of a nameless MyComputer entry, which
                // may hold zero drives.
                return new AgentItemBrowseInfo(list.ToArray());
            }

            //Check if this is a directory 
            DirectoryInfo directory = new DirectoryInfo(pathToOpen);
            // A directory is checked before a file, so a path that names a folder is never treated
            // as a file.
            if (directory.Exists)
            {
                AgentItemBrowseInfo dirInfo = new AgentItemBrowseInfo(directory);

                List<AgentItemBrowseInfo> children = new List<AgentItemBrowseInfo>();
                foreach(DirectoryInfo subdirectory in directory.GetDirectories())
                {
                    // don't include hidden or system directories
                    if ((subdirectory.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden &&
                        (subdirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                    {

                        AgentItemBrowseInfo subDirInfo = new AgentItemBrowseInfo(subdirectory);
                        children.Add(subDirInfo);
                    }                
                }

                // The "*.qfx" pattern filters by extension as the file system matches it; only
                // subfolders that are neither hidden nor system are listed, followed by visible
                // session files.
                foreach(FileInfo file in directory.GetFiles("*.qfx"))
                {
                    // don't include hidden files
                    if ((file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        AgentItemBrowseInfo fileInfo = new AgentItemBrowseInfo(file);
                        children.Add(fileInfo);
                    }
                }

                dirInfo.SetChildren(children.ToArray());

                return dirInfo;
            }
            else
            {
                //Check if this is a file
                FileInfo file = new FileInfo(pathToOpen);
                // A missing path, or a file of any other type, falls through and yields null.
                if (file.Exists)
                {
                    // only return the information if it's the right file type
                    if (string.Equals(file.Extension, ".qfx", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(file.Extension,"qfx",StringComparison.OrdinalIgnoreCase))
                    {
                        return new AgentItemBrowseInfo(file);
                    }
                }
            }

            // Callers must handle null, which means the path was neither an existing directory nor
            // an existing session file.
            return null;
        }
    }
}
