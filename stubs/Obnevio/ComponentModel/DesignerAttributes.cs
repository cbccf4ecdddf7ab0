// Stands in for the maker's general library: the designer attributes of Obnevio.ComponentModel
// (a bitmap, instruction texts and a warning link shown for a component). Derived classes replace
// the ids they hold by resource texts.
using System;

namespace Obnevio.ComponentModel
{
    [AttributeUsage(AttributeTargets.All)]
    public class BitmapAttribute : Attribute
    {
        public BitmapAttribute(string resourceId)
        {
            ResourceId = resourceId;
        }

        public string ResourceId { get; private set; }

        public object Bitmap
        {
            get { return GetObject(); }
        }

        protected virtual object GetObject()
        {
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class InstructionsAttribute : Attribute
    {
        public InstructionsAttribute(string instructions)
        {
            InstructionsValue = instructions;
        }

        public InstructionsAttribute(string instructions, string secondaryInstructions)
        {
            InstructionsValue = instructions;
            SecondaryInstructionsValue = secondaryInstructions;
        }

        protected string InstructionsValue { get; set; }

        protected string SecondaryInstructionsValue { get; set; }

        public virtual string Instructions
        {
            get { return InstructionsValue; }
        }

        public virtual string SecondaryInstructions
        {
            get { return SecondaryInstructionsValue; }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class WarningLinkAttribute : Attribute
    {
        public WarningLinkAttribute(string linkText, string warningText)
        {
            LinkTextValue = linkText;
            WarningTextValue = warningText;
        }

        protected string LinkTextValue { get; set; }

        protected string WarningTextValue { get; set; }

        public virtual string LinkText
        {
            get { return LinkTextValue; }
        }

        public virtual string WarningText
        {
            get { return WarningTextValue; }
        }
    }
}
