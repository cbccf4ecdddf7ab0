using Obnevio.QuickFields.Scripting.Properties;
using System;
using System.ComponentModel;

namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// The SRDisplayNameAttribute class defines the display name of a control or event. This attribute is used by UI designers to display information about a component.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// The lookup runs once per attribute instance; later reads return the cached localized
        /// text.
        /// </summary>
        private bool replaced;

        /// <summary>
        /// Initializes a new instance of the SRDisplayNameAttribute class.
        /// </summary>
        public SRDisplayNameAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// Represents the display name for a property, event, or public void method that takes no arguments stored in this attribute.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (!replaced)
                {
                    // The constructor stores the resource id as the display name, so the first
                    // read swaps that id for the localized string.
                    DisplayNameValue = SR.GetString(base.DisplayName);
                    replaced = true;
                }
                return base.DisplayName;
            }
        }
    }

    /// <summary>
    /// The SRDescriptionAttribute class defines the description of a control or event. This attribute is used by UI designers to display information about a component.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        private bool replaced;

        /// <summary>
        /// Initializes a new instance of the SRDescriptionAttribute class.
        /// </summary>
        public SRDescriptionAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// Represents the description stored in this attribute.
        /// </summary>
        public override string Description
        {
            get
            {
                if (!replaced)
                {
                    // The constructor stores the resource id as the description, so the first read
                    // swaps that id for the localized string.
                    DescriptionValue = SR.GetString(base.Description);
                    replaced = true;
                }
                return base.Description;
            }
        }
    }

    /// <summary>
    /// The SRCategoryAttribute class defines the category of a control or event. This attribute is used by UI designers to display information about a component.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Initializes a new instance of the SRCategoryAttribute class.
        /// </summary> 
        public SRCategoryAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// Looks up the localized name of a specified category.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            // CategoryAttribute calls this with the id passed to the constructor.
            return SR.GetString(value);
        }
    }
}
