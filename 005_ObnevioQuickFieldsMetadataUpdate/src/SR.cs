/*
 * Loads localized values from the "<namespace>.Resources" resource set in this assembly through
 * one lazily created ResourceManager, exposed by static members. SROptionGroup uses these lookups
 * to replace its group key with the localized text and to fetch its resource object.
 */
namespace Obnevio.QuickFields.MetadataUpdater
{
    using Obnevio.UI;
    using System.Resources;

    internal sealed class SR
    {
        /// <summary>
        /// Single shared instance, created on the first read of Instance and reused after that.
        /// </summary>
        private static SR instance;
        private ResourceManager resources;
        /// <summary>
        /// With this namespace the base name is "Obnevio.QuickFields.MetadataUpdater.Resources".
        /// </summary>
        private string resourceClass = (typeof(SR).Namespace + ".Resources");

        private SR()
        {
            this.resources = new ResourceManager(this.resourceClass, base.GetType().Assembly);
        }

        private static SR Instance
        {
            get
            {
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
            return Instance.resources.GetString(name);
        }
    }

    internal sealed class SROptionGroup : OptionGroupAttribute
    {
        private bool replaced;

        public SROptionGroup(string group) : base(group)
        {
        }

        public SROptionGroup(string group, string bitmapid) : base(group, bitmapid)
        {
        }

        public override string Group
        {
            get
            {
                // The stored group is treated as a resource key only on the first read. The
                // looked-up string replaces it, so later reads return the text without another
                // lookup. If the key is missing, GetString gives null and Group stays null.
                if (!this.replaced)
                {
                    base.Group = SR.GetString(base.Group);
                    this.replaced = true;
                }
                return base.Group;
            }
        }

        protected override object GetObject()
        {
            // The resource is found by ResourceId in the same resource set as the group text.
            return SR.GetObject(base.ResourceId);
        }
    }
}
