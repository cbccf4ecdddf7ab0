// Stands in for the batch-processing designer's object model: what the updater add-ins use of
// ObnevioItemProperties: the user an item was read as, its time stamp, a copy of its identity and the item it was
// before an update (OriginalItem).
using System;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class ObnevioItemProperties
    {
        /// <summary>
        /// A copy of the item's identity.
        /// </summary>
        public ObnevioItemProperties(ObnevioItemProperties item)
        {
            Id = item.Id;
            Name = item.Name;
            Repository = item.Repository;
            User = item.User;
            TimeStamp = item.TimeStamp;
        }

        public string User { get; set; }

        public DateTime TimeStamp { get; set; }

        public ObnevioItemProperties OriginalItem { get; set; }

        /// <summary>
        /// Whether the item was renamed or moved by an update (it keeps what it was).
        /// </summary>
        public bool IsMigrated
        {
            get { return OriginalItem != null; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
