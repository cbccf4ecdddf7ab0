namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// This interface represents a volume in a repository.
    /// </summary>
    public interface IQFVolume
    {

        #region Methods

        /// <summary>
        /// Changes the volume of the document to the one with the specified name.
        /// </summary>
        /// <param name="volumeName">The name of the document volume to change to. Passing in null will change the volume to match the parent's volume.</param>
        /// <returns>True if the document volume was changed, otherwise false.</returns>
        bool ChangeVolume(string volumeName);

        /// <summary>
        /// Changes the volume of the document to the one with the specified id.
        /// </summary>
        /// <param name="volumeId">The id of the document volume to change to. Passing in 0 or a negative number will change the volume to match the parent's volume.</param>
        /// <returns>True if the document volume was changed, otherwise false.</returns>
        bool ChangeVolume(int volumeId);

        /// <summary>
        /// Changes the volume of the document to the one with the specified name.
        /// </summary>
        /// <param name="volumeName">The name of the document volume to change to, use null to change to parent's volume.</param>
        /// <param name="refreshCache">A flag whether to force an update of the volume name cache.</param>
        /// <returns>True if the document volume was changed, otherwise false.</returns>
        bool ChangeVolume(string volumeName, bool refreshCache);


        /// <summary>
        /// Changes the volume of the document to the one with the specified id.
        /// </summary>
        /// <param name="volumeId">The id of the document volume to change to, use 0 or a negative number to change to the parent's volume.</param>
        /// <param name="refreshCache">A flag whether to force an update of the volume name cache.</param>
        /// <returns>True if the document volume was changed, otherwise false.</returns>
        bool ChangeVolume(int volumeId, bool refreshCache);
        #endregion

        #region Properties
        /// <summary>
        /// This reads the document's current volume, so it reflects any change made by
        /// ChangeVolume.
        /// </summary>
        string VolumeName
        {
            get;
        }
        int VolumeId
        {
            get;
        }
        #endregion
    }
}
