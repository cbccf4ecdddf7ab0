// Stands in for the maker's WinForms control kit (Obnevio.UI): OptionGroupAttribute, the Options dialog
// group of a page and the resource id of its image.
using System;

namespace Obnevio.UI
{
    [AttributeUsage(AttributeTargets.Class)]
    public class OptionGroupAttribute : Attribute
    {
        public OptionGroupAttribute(string group)
        {
            Group = group;
        }

        public OptionGroupAttribute(string group, string resourceId)
            : this(group)
        {
            ResourceId = resourceId;
        }

        public virtual string Group { get; protected set; }

        public string ResourceId { get; private set; }

        /// <summary>
        /// The group's image, looked up by ResourceId.
        /// </summary>
        public object Image
        {
            get { return GetObject(); }
        }

        protected virtual object GetObject()
        {
            return null;
        }
    }
}
