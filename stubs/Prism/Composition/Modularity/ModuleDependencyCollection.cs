// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.ModuleDependencyCollection, the <dependency> elements
// of a <module>.
using System.Configuration;

namespace Microsoft.Practices.Prism.Modularity
{
    public class ModuleDependencyCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "dependency"; }
        }

        public ModuleDependencyConfigurationElement this[int index]
        {
            get { return (ModuleDependencyConfigurationElement)BaseGet(index); }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleDependencyConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ModuleDependencyConfigurationElement)element).ModuleName;
        }
    }
}
