// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.ModuleDependencyConfigurationElement, one <dependency>.
using System.Configuration;

namespace Microsoft.Practices.Prism.Modularity
{
    public class ModuleDependencyConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("moduleName", IsRequired = true, IsKey = true)]
        public string ModuleName
        {
            get { return (string)base["moduleName"]; }
            set { base["moduleName"] = value; }
        }
    }
}
