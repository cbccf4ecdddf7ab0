// Stands in for the maker's general library: Obnevio.ComponentModel.HelpTopicAttribute, the help topic
// keyword of a form or page, read by LfHelpProvider.
using System;

namespace Obnevio.ComponentModel
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class HelpTopicAttribute : Attribute
    {
        public HelpTopicAttribute()
        {
        }

        public HelpTopicAttribute(string keyword)
        {
            Keyword = keyword;
        }

        public string Keyword { get; set; }
    }
}
