/*
 * A category attribute that hands its constructor string to SR.GetString when the framework asks
 * for the localized category text.
 */
using System;
using System.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRCategoryAttribute : CategoryAttribute
    {

        public SRCategoryAttribute(string stringId) : base(stringId)
        {
        }

        protected override string GetLocalizedString(string value) => SR.GetString(value);
    }
}
