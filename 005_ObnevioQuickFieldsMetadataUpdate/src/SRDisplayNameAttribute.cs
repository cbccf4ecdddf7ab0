/*
 * A display-name attribute whose text is the constructor string passed through SR.GetString, done
 * on the first DisplayName read and then stored in DisplayNameValue.
 */
using System;
using System.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDisplayNameAttribute : DisplayNameAttribute
    {

        bool replaced;

        public SRDisplayNameAttribute(string stringId) : base(stringId)
        {
        }

        public override string DisplayName {
            get {
                {
                    // The flag keeps the lookup to one call, so later reads return the stored
                    // result instead of passing it through SR.GetString again.
                    if (!replaced)
                    {
                        DisplayNameValue = SR.GetString(base.DisplayName);
                        replaced = true;
                    }
                }
                return base.DisplayName;
            }
        }            

    }
}
