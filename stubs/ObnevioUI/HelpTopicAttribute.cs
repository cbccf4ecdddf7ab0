// Stands in for the maker's WinForms control kit (Obnevio.UI): HelpTopicAttribute, the help topic of a form
// or page, read by LfHelpProvider.
using System;

namespace Obnevio.UI
{
    [AttributeUsage(AttributeTargets.Class)]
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
