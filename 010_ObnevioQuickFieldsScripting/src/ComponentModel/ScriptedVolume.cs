using System;

using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.Project;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    /// <summary>
    /// Each change is marked on the document itself rather than on this object.
    /// </summary>
    internal class ScriptedVolume : BaseScriptObject, IQFVolume
    {
        [NonSerialized]
        private QFDocument document;

        internal ScriptedVolume(QFDocument document)
        {
            this.document = document;
        }

        public string VolumeName
        {
            get { return document.Volume.Name; }
        }

        public int VolumeId
        {
            get { return document.Volume.Id; }
        }

        public bool IsParentFolderVolume
        {
            get
            {
                return document.Volume.IsFolderVolumeTemplate;
            }
        }

        /// <summary>
        /// Change the volume
        /// </summary>
        /// <param name="volumeName">Desired volume name to change to </param>
        /// <returns>True if the operation was successful, false otherwise. </returns>
        public bool ChangeVolume(string volumeName)
        {
            return ChangeVolume(volumeName, false);
        }




        /// <summary>
        /// Change the volume to the desired volume ID.
        /// </summary>
        /// <param name="volumeId">Desired volume Id to change to.</param>
        /// <returns>True if the operation was successful, false otherwise.</returns>
        public bool ChangeVolume(int volumeId)
        {
            return ChangeVolume(volumeId, false);
        }


        /// <summary>
        /// Change the volume to the desired volume name.
        /// </summary>
        /// <param name="volumeName">Desired volume name to change to.</param>
        /// <param name="refreshVolumeCache">A flag whether to force an update of the volume name cache.</param>
        /// <returns>True if the operation was successful, false otherwise.</returns>
        public bool ChangeVolume(string volumeName, bool refreshVolumeCache)
        {

            // Null means no specific volume: an empty VolumeProperties is stored and true is
            // returned without querying the repository.
            if (volumeName == null)
            {
                document.Volume = new VolumeProperties();
                document.MarkModified();
                return true;
            }
            try
            {
                // Documents whose class has no repository connection cannot change volume and
                // return false.
                if(document.DocumentClass is ISupportConnections)
                {
                    foreach (VolumeProperties volumeProps in ((ISupportConnections)(document.DocumentClass)).Repository.GetWriteableVolumes(refreshVolumeCache))
                    {
                        // Names are compared ordinally and without case; the first writeable match
                        // wins.
                        if (string.Equals(volumeProps.Name, volumeName, StringComparison.OrdinalIgnoreCase))
                        {
                            document.Volume = volumeProps;
                            document.MarkModified();
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaseProject.ShowErrorMessage(ex, true);
                // The error is shown to the user and then rethrown, so scripts still see the
                // failure.
                throw new Exception(ex.Message, ex);
            }
            return false;
        }




        /// Change the volume to the desired volume ID. 
        /// Set refreshCache to true to force an update of the volume name cache. 
        public bool ChangeVolume(int volumeId, bool refreshVolumeCache)
        {
            // An ID of zero or less clears the volume in the same way as a null name.
            if (volumeId <= 0)
            {
                document.Volume = new VolumeProperties();
                document.MarkModified();
                return true;
            }

            try
            {
                if (document.DocumentClass is ISupportConnections)
                {
                    foreach (VolumeProperties volumeProps in ((ISupportConnections)(document.DocumentClass)).Repository.GetWriteableVolumes(refreshVolumeCache))
                    {
                        if (volumeId == volumeProps.Id)
                        {
                            document.Volume = volumeProps;
                            document.MarkModified();
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaseProject.ShowErrorMessage(ex, true);
                throw new Exception(ex.Message, ex);
            }
            return false;
        }
    }
}
