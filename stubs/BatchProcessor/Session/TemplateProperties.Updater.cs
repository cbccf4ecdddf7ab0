// Stands in for the batch-processing designer's object model: a template's fields and required fields as a
// session keeps them.
using System;
using System.Collections.Generic;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class TemplateProperties
    {
        public List<FieldProperties> Fields { get; } = new List<FieldProperties>();

        /// <summary>
        /// Lower-case names of the fields the template requires.
        /// </summary>
        public List<string> TemplateRequiredFields { get; } = new List<string>();

    }
}
