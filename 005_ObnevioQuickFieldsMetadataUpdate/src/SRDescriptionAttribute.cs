/*
 * A description attribute whose text is the constructor string passed through SR.GetString, done
 * on the first Description read and then stored in DescriptionValue.
 */
using System;
using System.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : DescriptionAttribute
    {

        bool replaced;

        public SRDescriptionAttribute(string stringId) : base(stringId)
        {
        }

        public override string Description {
            get {
                {
                    // The flag keeps the lookup to one call, so later reads return the stored
                    // result instead of passing it through SR.GetString again.
                    if (!replaced)
                    {
                        DescriptionValue = SR.GetString(base.Description);
                        replaced = true;
                    }
                }
                return base.Description;
            }
        }            

    }
}
