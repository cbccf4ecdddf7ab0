// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.ModuleInfo, one module of the catalog: its name, its
// assembly-qualified type, the modules it depends on, where its assembly file is and when it starts.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Practices.Prism.Modularity
{
    public class ModuleInfo
    {
        public ModuleInfo()
            : this(null, null, new string[0])
        {
        }

        public ModuleInfo(string name, string type, params string[] dependsOn)
        {
            if (dependsOn == null)
            {
                throw new ArgumentNullException("dependsOn");
            }
            this.ModuleName = name;
            this.ModuleType = type;
            this.DependsOn = new Collection<string>();
            foreach (string dependency in dependsOn)
            {
                this.DependsOn.Add(dependency);
            }
        }

        public ModuleInfo(string name, string type)
            : this(name, type, new string[0])
        {
        }

        public string ModuleName { get; set; }

        public string ModuleType { get; set; }

        public Collection<string> DependsOn { get; set; }

        public InitializationMode InitializationMode { get; set; }

        /// <summary>Where the module's assembly is (a file URI), when the type name alone doesn't find it.</summary>
        public string Ref { get; set; }

        public ModuleState State { get; set; }
    }
}
