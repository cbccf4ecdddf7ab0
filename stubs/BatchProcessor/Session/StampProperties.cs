// Stands in for the batch-processing designer's object model: StampProperties, a repository public stamp as a
// session keeps it.
using System;

namespace Obnevio.BatchProcessor.ComponentModel
{
    [Serializable]
    public partial class StampProperties : ObnevioItemProperties
    {
    }
}
