using System;
using System.ComponentModel;
using System.Resources;
using System.Text;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// A lazily created holder of a ResourceManager for this assembly's Resources table. The
    /// designer attributes below use it to turn string ids into localized text.
    /// </summary>
    internal sealed class SR
    {
        private static SR instance;

        /// <summary>
        /// Resolves to the same base name that the Resources class uses, so both read one embedded
        /// table. Renaming the namespace changes it.
        /// </summary>
        private string resourceClass = typeof(SR).Namespace + ".Resources";

        private ResourceManager resources;

        #region Dictionary Resource Names

        internal const string XmlElementPDFProperties = "PDFProperties";
        internal const string XmlAttributeHasPassword = "HasPassword";
        internal const string XmlElementPDFGroups = "PDFFieldGroups";

        #endregion

        private SR()
        {
            this.resources = new ResourceManager(this.resourceClass, GetType().Assembly);
        }

        private static SR Instance
        {
            get
            {
                // Creation is not locked. Concurrent first calls may each build an SR, and the
                // last one stored is kept.
                if (instance == null)
                {
                    instance = new SR();
                }
                return instance;
            }
        }

        public static ResourceManager Resources
        {
            get
            {
                return Instance.resources;
            }
        }

        public static object GetObject(string name)
        {
            if (Instance == null)
            {
                return null;
            }
            return Instance.resources.GetObject(name);
        }

        public static string GetString(string name)
        {
            if (Instance == null)
            {
                return null;
            }
            // ResourceManager.GetString returns null for a missing key, so callers get null rather
            // than the id.
            return Instance.resources.GetString(name);
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDisplayNameAttribute : DisplayNameAttribute
    {
        private bool replaced;

        public SRDisplayNameAttribute(string stringId)
            : base(stringId)
        {
        }

        public override string DisplayName
        {
            get
            {
                // The base constructor stored the id. The first read swaps it for the localized
                // text, using the UI culture at that moment, and later reads return the cached
                // text. A missing key leaves a null name.
                if (!replaced)
                {
                    DisplayNameValue = SR.GetString(base.DisplayName);
                    replaced = true;
                }
                return base.DisplayName;
            }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        private bool replaced;

        public SRDescriptionAttribute(string stringId)
            : base(stringId)
        {
        }

        public override string Description
        {
            get
            {
                if (!replaced)
                {
                    // Same one-time swap as the display name. A missing key gives a null
                    // description.
                    DescriptionValue = SR.GetString(base.Description);
                    replaced = true;
                }
                return base.Description;
            }
        }
    }

    /// <summary>
    /// Displays the bolded categories on the designer property grid
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Constructs the SRCategoryAttribute
        /// </summary>
        /// <param name="stringId">The ID of the category</param>
        public SRCategoryAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// Gets the category of the localized string
        /// </summary>
        /// <param name="value">The category to localize</param>
        /// <returns>The localized string</returns>
        protected override string GetLocalizedString(string value)
        {
            // CategoryAttribute calls this once and keeps the id when null comes back, so a
            // missing key shows the id.
            return SR.GetString(value);
        }
    }

    /// <summary>
    /// Displays the sub categories (categories that are not bolded) on the designer property grid
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRTabbedCategoryAttribute : CategoryAttribute
    {
        private int tabs;

        /// <summary>
        /// Constructs the SRTabbedCategoryAttribute
        /// </summary>
        /// <param name="stringId">The ID of the category</param>
        /// <param name="tabs">The number of tabs to precede the category with</param>
        public SRTabbedCategoryAttribute(string stringId, int tabs)
            : base(stringId)
        {
            this.tabs = tabs;
        }

        /// <summary>
        /// Gets the category of the localized string
        /// </summary>
        /// <param name="value">The category to localize</param>
        /// <returns>The localized string</returns>
        protected override string GetLocalizedString(string value)
        {
            // Tabs are put before the localized text, so tabs = 2 and "General" give
            // "\t\tGeneral". A missing key appends nothing, which leaves a category of only tabs
            // rather than the id.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < tabs; i++)
            {
                sb.Append('\t');
            }
            sb.Append(SR.GetString(value));
            return sb.ToString();
        }
    }

    /// <summary>
    /// Displays the bitmap for the component in the designer
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRBitmapAttribute : Obnevio.ComponentModel.BitmapAttribute
    {
        ///<summary>
        /// Constructs the instructions attribute from the string id
        ///</summary>
        public SRBitmapAttribute(string id)
            : base(id)
        {
        }

        /// <summary>
        /// Replaces the id with the object
        /// </summary>
        /// <returns>the object</returns>
        protected override object GetObject()
        {
            // Null when the resource id is not present.
            return SR.GetObject(ResourceId);
        }
    }

    /// <summary>
    /// Displays the image next to the instructions in the designer
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRInstructionsAttribute : Obnevio.ComponentModel.InstructionsAttribute
    {
        private bool replaced;
        private bool secondaryReplaced;

        ///<summary>
        /// Constructs the instructions attribute from the string id
        ///</summary>
        public SRInstructionsAttribute(string stringId)
            : base(stringId)
        {
        }

        ///<summary>
        /// Constructs the instructions attribute from the string id
        ///</summary>
        public SRInstructionsAttribute(string stringId, string secondaryId)
            : base(stringId, secondaryId)
        {
        }

        /// <summary>
        /// Gets the instructions for the component property
        /// </summary>
        public override string Instructions
        {
            get
            {
                // The primary and secondary texts have separate flags, so each is looked up once,
                // on its own first read.
                if (!replaced)
                {
                    InstructionsValue = SR.GetString(base.Instructions);
                    replaced = true;
                }
                return base.Instructions;
            }
        }

        /// <summary>
        /// Gets the secondary instructions for the component property
        /// </summary>
        public override string SecondaryInstructions
        {
            get
            {
                if (!secondaryReplaced)
                {
                    SecondaryInstructionsValue = SR.GetString(base.SecondaryInstructions);
                    secondaryReplaced = true;
                }
                return base.SecondaryInstructions;
            }
        }
    }

    /// <summary>
    /// Displays the image next to the instructions in the designer
    /// </summary>
    internal sealed class SRBeforeProcessImageAttribute : Obnevio.BatchProcessor.ComponentModel.BeforeProcessImageAttribute
    {
        ///<summary>
        /// Constructs the BeforeProcessImageAttribute attribute from the string id
        ///</summary>
        public SRBeforeProcessImageAttribute(string id)
            : base(id)
        {
        }

        /// <summary>
        /// Replaces the id with the object
        /// </summary>
        /// <returns>the object</returns>
        protected override object GetObject()
        {
            return SR.GetObject(ResourceId);
        }
    }

    /// <summary>
    /// Displays the image next to the instructions in the designer
    /// </summary>
    internal sealed class SRAfterProcessImageAttribute : Obnevio.BatchProcessor.ComponentModel.AfterProcessImageAttribute
    {
        ///<summary>
        /// Constructs the AfterProcessImageAttribute attribute from the string id
        ///</summary>
        public SRAfterProcessImageAttribute(string id)
            : base(id)
        {
        }

        /// <summary>
        /// Replaces the id with the object
        /// </summary>
        /// <returns>the object</returns>
        protected override object GetObject()
        {
            return SR.GetObject(ResourceId);
        }
    }
}
