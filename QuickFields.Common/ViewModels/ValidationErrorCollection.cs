using System.Collections.Generic;
using System.Linq;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// The validation errors and warnings of one item, with their counts.
    /// </summary>
    public class ValidationErrorCollection : ObservableCollectionEx<ValidationErrorViewModel>
    {
        public ValidationErrorCollection(IEnumerable<ValidationErrorViewModel> errors)
            : base(errors)
        {
        }

        public int ErrorCount => this.Count(e => !e.IsWarning);

        public int WarningCount => this.Count(e => e.IsWarning);
    }
}
