/*
 * These attributes take an id instead of final text. On the first read of Description or
 * DisplayName, the id is passed to SR.GetString and the result replaces it; a flag makes the
 * lookup run once per attribute instance.
 */
namespace Obnevio.QuickFields.ScanningModule {
    using System;
    using System.ComponentModel;

    #region SRAttributes

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : DescriptionAttribute {
        bool replaced;

        public SRDescriptionAttribute(string stringId) : base(stringId) { }

	    public override string Description {
            get {
                if (!replaced) {
                    DescriptionValue = SR.GetString(base.Description);
                    replaced = true;
                }
                return base.Description;
            }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDisplayNameAttribute : DisplayNameAttribute {
        bool replaced;


        public SRDisplayNameAttribute(string stringId) : base(stringId) { }
        
	    public override string DisplayName {
            get {
                // Unlike the description, a null lookup here keeps the id as the display name.
                if (!replaced) {
                    string lookup = SR.GetString(base.DisplayName);
                    if (lookup != null) 
                        DisplayNameValue = lookup;
                        
                    replaced = true;
                }
                return base.DisplayName;
            }
        }
    }
    #endregion
}
