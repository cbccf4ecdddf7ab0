using LFSO = LFSO110Lib;
using Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90;
using QFCS = Obnevio.QuickFields.ComponentModel;
using LFCS = Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Represents a field value updater.
    /// </summary>
    public abstract class FieldValueUpdater : UpdaterBase
    {
        /// <summary>
        /// The field whose stored values subclasses rewrite, taken as given at construction.
        /// </summary>
        private LFCS.FieldProperties field;
        
        /// <summary>
        /// Initializes a new instance of the FieldValueUpdater class
        /// </summary>
        /// <param name="field">The field that needs its value to be updated</param>
        public FieldValueUpdater(LFCS.FieldProperties field) : base()
        {
            this.field = field;
        }

        /// <summary>
        /// Retrieves the field
        /// </summary>
        protected LFCS.FieldProperties Field
        {
            get
            {
                return field;
            }
        }
    }
}
