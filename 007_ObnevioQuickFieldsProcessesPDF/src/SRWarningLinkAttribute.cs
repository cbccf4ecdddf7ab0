using System;
#if RESOURCESANNOTATION
using System.Diagnostics.CodeAnalysis;
using System.Resources;
#endif

namespace Obnevio.QuickFields.Processes.PDF
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRWarningLinkAttribute : Obnevio.ComponentModel.WarningLinkAttribute
    {
        private bool linkTextReplaced;
        private bool warningTextReplaced;

        public SRWarningLinkAttribute(string linkTextId, string warningTextId) : base(linkTextId, warningTextId) { }

        public override string LinkText
        {
            get
            {
                if (!linkTextReplaced)
                {
                        LinkTextValue = SR.GetString(base.LinkText);
                        linkTextReplaced = true;
                }

                return base.LinkText;
            }
        }

        public override string WarningText
        {
            get
            {
                if (!warningTextReplaced)
                {
                        WarningTextValue = SR.GetString(base.WarningText);
                        warningTextReplaced = true;
                }

                return base.WarningText;
            }
        }
    }
}
