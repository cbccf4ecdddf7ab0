using Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90;
using LFSO = LFSO110Lib;
using QFCS = Obnevio.QuickFields.ComponentModel;
using LFCS = Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Represents a independent field updater.
    /// </summary>
    public class IndependentFieldUpdater : FieldUpdateBase
    {
        private QFCS.QFFields fields;
        private LFCS.TemplateProperties template;
        private int defaultRanking = -1;
        
        /// <summary>
        /// Initializes a new instance of the IndependentFieldUpdater class.
        /// </summary>
        /// <param name="fields">The document fields.</param>
        /// <param name="template">The template.</param>
        /// <param name="defaultRanking">The default ranking of the independent field</param>
        public IndependentFieldUpdater(QFCS.QFFields fields, LFCS.TemplateProperties template, int defaultRanking)
        {
            this.fields = fields;
            this.template = template;
            this.defaultRanking = defaultRanking;

        }

        #region IndependentFieldUpdater Member

        /// <summary>
        /// Performs the update
        /// </summary>
        protected override void OnRunUpdate()
        {
            // Retrieve the correct field
            LFCS.FieldProperties fieldTemplate = Context.ItemToUpdate as LFCS.FieldProperties;

            // A field missing from the repository is only reported, and nothing is added.
            LFSO.ILFTemplateField field = RetrieveCachedTemplateField(fieldTemplate);
            
            if (field == null)
            {
                Context.WriteUpdateAction(Resources.FieldDeleted, fieldTemplate.Name, UpdateMessageType.Delete);
                return;
            }

            Context.WriteUpdateAction(Resources.IndieFieldUpdate, field.Name,  UpdateMessageType.Update);

            LFCS.FieldProperties fieldToUpdate = new LFCS.FieldProperties();



            // The first 75 percent of progress goes to the base properties, and the design
            // properties run with a step of 0.
            UpdateBaseProperties(fieldToUpdate, fieldTemplate, field, 0, 75);

            UpdateDesignProperties(fieldToUpdate, fieldTemplate, defaultRanking, 75, 0);

            fields.AdditionalFields.Add(fieldToUpdate);
        }

        #endregion        
    }
}
