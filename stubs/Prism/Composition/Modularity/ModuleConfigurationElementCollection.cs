// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.ModuleConfigurationElementCollection, the <module>
// elements of the modules section, in file order.
using System.Configuration;

namespace Microsoft.Practices.Prism.Modularity
{
    public class ModuleConfigurationElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "module"; }
        }

        public ModuleConfigurationElement this[int index]
        {
            get { return (ModuleConfigurationElement)BaseGet(index); }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ModuleConfigurationElement)element).ModuleName;
        }
    }
}
