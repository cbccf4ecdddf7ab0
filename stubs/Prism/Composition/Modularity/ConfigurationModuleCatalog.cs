// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.ConfigurationModuleCatalog, a module catalog that also
// reads the `modules` section of the application configuration file on Initialize.
using System;
using System.Configuration;
using System.IO;

namespace Microsoft.Practices.Prism.Modularity
{
    public class ConfigurationModuleCatalog : ModuleCatalog
    {
        public string SectionName { get; set; } = "modules";

        protected override void InnerLoad()
        {
            ModulesConfigurationSection section = ConfigurationManager.GetSection(SectionName) as ModulesConfigurationSection;
            if (section == null)
            {
                return;
            }
            foreach (ModuleConfigurationElement element in section.Modules)
            {
                string[] dependencies = new string[element.Dependencies.Count];
                for (int i = 0; i < element.Dependencies.Count; i++)
                {
                    dependencies[i] = element.Dependencies[i].ModuleName;
                }
                ModuleInfo moduleInfo = new ModuleInfo(element.ModuleName, element.ModuleType, dependencies);
                moduleInfo.Ref = GetFileAbsoluteUri(element.AssemblyFile);
                moduleInfo.InitializationMode = element.StartupLoaded ? InitializationMode.WhenAvailable : InitializationMode.OnDemand;
                AddModule(moduleInfo);
            }
        }

        private static string GetFileAbsoluteUri(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            string path = Path.IsPathRooted(filePath) ? filePath : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filePath);
            return new Uri(Path.GetFullPath(path)).AbsoluteUri;
        }
    }
}
