// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.ModulesConfigurationSection, the app.config section
//   <section name="modules" type="Microsoft.Practices.Prism.Modularity.ModulesConfigurationSection, Microsoft.Practices.Prism.Composition" />
//   <modules><module assemblyFile="X.dll" moduleType="Ns.XModule, X" moduleName="XModule" startupLoaded="true">
//     <dependencies><dependency moduleName="YModule" /></dependencies></module></modules>
using System.Configuration;

namespace Microsoft.Practices.Prism.Modularity
{
    public class ModulesConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true, IsKey = false)]
        public ModuleConfigurationElementCollection Modules
        {
            get { return (ModuleConfigurationElementCollection)base[""]; }
            set { base[""] = value; }
        }
    }
}
