using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor.ComponentModel.Design;
using Obnevio.BatchProcessor.UI;
using Obnevio.QuickFields.ComponentModel;
using System;
using System.Collections.Generic;
using LFSO110Lib;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Updater class for tags
    /// </summary>
    public class TagsUpdater : TagUpdateBase
    {
        /// <summary>
        /// Rebuilds the document class's tags from the repository's tag list. It keeps each tag's
        /// assigned value and design, matched by original name, current name or Id.
        /// </summary>
        protected override void OnRunUpdate()
        {
            // The cast's result is used without a null check. This updater is only meaningful for
            // QF8DocumentClass items.
            QF8DocumentClass document = Context.ItemToUpdate as QF8DocumentClass;

            // the assumptions of this code is that QF documentclass contains OriginalTags that are
            // migrated fields.
            Tags allTags = document.DocumentProperties.Tags;
            // Assigned values and designs are captured before ClearTagValues, because that call
            // wipes the store they are read from.
            IEnumerable<Collections.Pair<TagProperties, string>> appliedTagValues =
                allTags.TagValueStore.GetAssignedTagValues(null);

            Dictionary<string, TagDesign> designPerTagName = new Dictionary<string,TagDesign>();
            Dictionary<string, int> valuesCountPerTagName = new Dictionary<string, int>();
            foreach (TagReference previousReference in allTags.References)
            {
                string tagName = TagReference.GetTagName(previousReference);
                if (tagName != null)
                {
                    // If two references share a tag name, the later one's design wins.
                    designPerTagName[tagName] = previousReference.Design;
                }
            }

            allTags.ClearTagValues();

            // this pattern is a bit redundant because we just cleared the tag storer -- but
            // the idea here is to not hard code anything TagReference does and let
            // it take care of it
            allTags.Definitions = new List<TagProperties>(document.Repository.Tags);

            // start updatating, we should have currentvalues and tag definitions
            int desiredCountOfValues = valuesCountPerTagName.Count;
            foreach (TagProperties property in document.Repository.Tags)
            {
                // StampValues --> Search for tag name
                foreach (Obnevio.Collections.Pair<TagProperties, string> values in appliedTagValues)
                {
                    // Values are matched three ways: by the original name for migrated tags, then
                    // by Id, then by the current name. Name matching ignores case. Every matching
                    // value is applied, so a later match overwrites an earlier one.
                    string findTagName = property.IsMigrated ? property.OriginalItem.Name : property.Name;
                    if (string.Equals(values.First.Name, findTagName,
                        StringComparison.InvariantCultureIgnoreCase))
                    {                        
                        allTags.SetTagValue(property, values.Second != null, values.Second);
                    }
                    else if(values.First.Id == property.Id)
                    {
                        allTags.SetTagValue(property, values.Second != null, values.Second);
                    }
                    else if (string.Equals(values.First.Name, property.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        allTags.SetTagValue(property, values.Second != null, values.Second);
                    }
                }

                // TGDs --> search for TGD name which should match the global tag name exactly
                TagDesign design = null;
                // The design is looked up by exact current name first and by original name second.
                // The dictionary keys are case-sensitive.
                if (designPerTagName.TryGetValue(property.Name, out design)                    
                    || (property.IsMigrated && designPerTagName.TryGetValue(property.OriginalItem.Name, out design)))
                {
                    allTags.SetDesignProperties(property, design);
                }
            }
        }
    }
}
