/*
 * Supplies a display name that starts as a string id and, on first read, becomes the agent's
 * resource text with that id, or keeps the id when no text exists.
 */
using System;
using System.ComponentModel;

namespace Obnevio.QuickFields.Agent.ComponentModel
{
    /// <summary>
    /// Display name taken from the agent's resources by its string id.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Set after the first lookup, so later reads return the stored text without querying the
        /// resources again.
        /// </summary>
        bool replaced;

        public SRDisplayNameAttribute(string stringId) : base(stringId)
        {
        }

        public override string DisplayName
        {
            get
            {
                if (!replaced)
                {
                    DisplayNameValue = Resources.ResourceManager.GetString(base.DisplayName, Resources.Culture) ?? base.DisplayName;
                    replaced = true;
                }
                return base.DisplayName;
            }
        }
    }
}
