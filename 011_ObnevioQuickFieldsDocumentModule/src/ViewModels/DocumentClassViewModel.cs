using Obnevio.QuickFields.Configuration;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// An entry of a document's class menu: a document class (checked when it is the document's),
    /// or a placeholder text such as "Loading..." that has no configuration.
    /// </summary>
    public class DocumentClassViewModel
    {
        public DocumentClassViewModel(string placeholderText)
        {
            Name = placeholderText;
        }

        public DocumentClassViewModel(ConfigurationItem configurationItem, bool isCurrent)
        {
            ConfigurationItem = configurationItem;
            Name = configurationItem.Name;
            IsCurrent = isCurrent;
        }

        public string Name { get; private set; }

        public ConfigurationItem ConfigurationItem { get; private set; }

        public bool IsCurrent { get; private set; }

        public bool IsPlaceholder => ConfigurationItem == null;
    }
}
