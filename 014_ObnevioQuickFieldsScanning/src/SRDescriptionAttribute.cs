using System;
using System.ComponentModel;

namespace Obnevio.QuickFields.Scanning
{
    /// <summary>
    /// A description (for example of a recent-items interval) read from this part's resources by
    /// its string ID.
    /// </summary>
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
                    DescriptionValue = Resources.ResourceManager.GetString(base.Description, Resources.Culture);
                    replaced = true;
                }
                return base.Description;
            }
        }
    }
}
