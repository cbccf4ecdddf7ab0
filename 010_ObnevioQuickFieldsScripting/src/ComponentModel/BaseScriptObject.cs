namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    using Obnevio.BatchProcessor.ComponentModel;
    using System;

    /// <summary>
    /// Provides a base implementation of a IScriptObject. Descendants of this class are automatically
    /// marshalled across AppDomains when being used in push scripting implementations.
    /// </summary>
    public class BaseScriptObject : MarshalByRefObject
    {
        /// <summary>
        /// Not serialized, so a serialized copy loses its link to storage and MarkModified does
        /// nothing on it.
        /// </summary>
        [NonSerialized]
        private Obnevio.BatchProcessor.ComponentModel.IStorageItem storageItem;

        /// <summary>
        /// Gets an instance of the QFAPI class.
        /// </summary>
        public QFAPI API
        {
            get { return QFAPI.Instance; }
        }

        internal Obnevio.BatchProcessor.ComponentModel.IStorageItem StorageItem
        {
            get { return storageItem; }
            set { storageItem = value; }
        }

        /// <summary>
        /// Marks the associated storage item as modified, if the value of <see cref="StorageItem"/> is not null.
        /// </summary>
        protected void MarkModified()
        {
            // Wrappers with no storage item ignore modification marks, so their changes are never
            // flagged for saving.
            if (storageItem != null)
                storageItem.MarkModified();
        }

        /// <summary>
        /// Results in the object serving indefinitely without lifetime leasing.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override object InitializeLifetimeService()
        {
            // A null lease keeps script objects alive across AppDomains for as long as they are
            // referenced.
            return null;
        }
    }
}
