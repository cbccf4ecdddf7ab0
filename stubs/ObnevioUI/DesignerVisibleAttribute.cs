// Stands in for the maker's WinForms control kit (Obnevio.UI): DesignerVisibleAttribute, whether the
// designer lists a page or component.
using System;

namespace Obnevio.UI
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DesignerVisibleAttribute : Attribute
    {
        public DesignerVisibleAttribute(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; private set; }
    }
}
