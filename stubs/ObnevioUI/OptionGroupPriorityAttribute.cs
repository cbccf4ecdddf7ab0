// Stands in for the maker's WinForms control kit (Obnevio.UI): OptionGroupPriorityAttribute, the order of a
// page's group in the Options dialog.
using System;

namespace Obnevio.UI
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class OptionGroupPriorityAttribute : OptionPriorityAttribute
    {
        public OptionGroupPriorityAttribute(OptionPriority priority)
            : base(priority)
        {
        }
    }
}
