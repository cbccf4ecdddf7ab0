using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Unity;
using Unity.Lifetime;

namespace Obnevio.QuickFields.Extensions
{
    /// <summary>
    /// Type mappings a site can put in the program's configuration file, to replace a built-in
    /// service: &lt;unity&gt;&lt;container name="..."&gt;&lt;register type="interface, assembly"
    /// mapTo="class, assembly" [lifetime="singleton"] /&gt;&lt;/container&gt;&lt;/unity&gt;.
    /// </summary>
    public static class UnityContainerExtensions
    {
        /// <summary>
        /// Registers the mappings of the named container of the configuration file; returns whether
        /// that container is there (a missing one throws when asked to).
        /// </summary>
        public static bool LoadConfiguration(this IUnityContainer container, string containerName, bool throwIfMissing)
        {
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            XElement section = File.Exists(file) ? XElement.Load(file).Element("unity") : null;
            XElement named = section?.Elements("container").FirstOrDefault(c => (string)c.Attribute("name") == containerName);
            if (named == null)
            {
                if (throwIfMissing)
                {
                    throw new InvalidOperationException("The configuration has no container named " + containerName + ".");
                }
                return false;
            }
            foreach (XElement register in named.Elements("register"))
            {
                Type from = Type.GetType((string)register.Attribute("type"), true);
                Type to = Type.GetType((string)register.Attribute("mapTo"), true);
                if ((string)register.Attribute("lifetime") == "singleton")
                {
                    container.RegisterType(from, to, new ContainerControlledLifetimeManager());
                }
                else
                {
                    container.RegisterType(from, to);
                }
            }
            return true;
        }
    }
}
