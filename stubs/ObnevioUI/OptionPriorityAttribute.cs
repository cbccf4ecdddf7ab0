// Stands in for the maker's WinForms control kit (Obnevio.UI): OptionPriorityAttribute, the order of a page
// in its Options group (lower first).
using System;

namespace Obnevio.UI
{
    [AttributeUsage(AttributeTargets.Class)]
    public class OptionPriorityAttribute : Attribute
    {
        public OptionPriorityAttribute(OptionPriority priority)
        {
            Priority = priority;
        }

        public OptionPriority Priority { get; private set; }

        public enum OptionPriority
        {
            Priority1 = 1,
            Priority2,
            Priority3,
            Priority4,
            Priority5,
            Priority6,
            Priority7,
            Priority8,
            Priority9
        }
    }
}
