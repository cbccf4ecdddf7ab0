/*
 * CreateObject by type takes a managed class as it is. Any other type goes to FindClass, which
 * searches by GUID and caches what it finds. The progId overload finds a type by name and then
 * goes the same way. AllAssemblies yields lazily: first the loaded assemblies, then the DLLs in
 * this module's folder not yet loaded. Each search stops at its first match (FirstOrDefault), so
 * folder DLLs after the match are never loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Obnevio.QuickFields.ScanningModule.COM
{
    /// <summary>
    /// Creates the capture engines' COM classes. There is no COM class registry here, so the class is
    /// looked up by the class ID its type carries (or by a ProgId, the class's full name): first among
    /// the loaded assemblies, then among the assemblies next to this module.
    /// </summary>
    internal static class LicensedCOMBuilder
    {
        /// <summary>
        /// Only found classes are stored, so a class ID that is not found is searched again on
        /// every call; the lock in FindClass guards the map across threads.
        /// </summary>
        private static readonly Dictionary<Guid, Type> classes = new Dictionary<Guid, Type>();

        public static T CreateObject<T>(Type comType) where T : class
        {
            if (comType == null)
            {
                throw new ArgumentNullException("comType");
            }

            // An interface or COM import type is resolved by its GUID, e.g. an interface marked
            // [Guid] maps to the exported class carrying the same GuidAttribute.
            Type implementation = comType.IsClass && !comType.IsCOMObject ? comType : FindClass(comType.GUID);
            if (implementation == null)
            {
                // REGDB_E_CLASSNOTREG, as the COM runtime reports an unregistered class.
                throw new COMException("Class not registered: {" + comType.GUID + "}", unchecked((int)0x80040154));
            }

            // Needs a public parameterless constructor; "as" yields null rather than throwing when
            // the class does not implement T.
            var instance = Activator.CreateInstance(implementation) as T;
            if (instance == null)
            {
                // E_NOINTERFACE
                throw new InvalidCastException(implementation.FullName + " does not implement " + typeof(T).Name + ".");
            }
            return instance;
        }

        public static T CreateObject<T>(string progId) where T : class
        {
            // The progId is matched as a full type name, ignoring case, and the first assembly in
            // AllAssemblies order that has it wins.
            Type type = AllAssemblies().Select(a => a.GetType(progId, false, true)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                throw new COMException("Class not registered: " + progId, unchecked((int)0x80040154));
            }
            return CreateObject<T>(type);
        }

        private static Type FindClass(Guid clsid)
        {
            lock (classes)
            {
                Type found;
                if (!classes.TryGetValue(clsid, out found))
                {
                    // The GuidAttribute check is needed because a class without the attribute
                    // still has a generated GUID; only an ID declared on the class itself counts.
                    found = AllAssemblies().SelectMany(ExportedClasses).FirstOrDefault(t => t.GUID == clsid && t.IsDefined(typeof(GuidAttribute), false));
                    if (found != null)
                    {
                        classes[clsid] = found;
                    }
                }
                return found;
            }
        }

        private static IEnumerable<Type> ExportedClasses(Assembly assembly)
        {
            try
            {
                // COM import classes are left out; an assembly whose types cannot be listed (e.g.
                // a dependency fails to load) adds no classes.
                return assembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract && !t.IsImport);
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }

        private static IEnumerable<Assembly> AllAssemblies()
        {
            // Dynamic assemblies are skipped because GetExportedTypes is not supported on them.
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                yield return loaded;
            }

            string directory = Path.GetDirectoryName(typeof(LicensedCOMBuilder).Assembly.Location);
            // Files are skipped by simple name, ignoring case: Foo.dll is not loaded again once an
            // assembly named Foo is loaded.
            var loadedNames = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
            foreach (string file in Directory.GetFiles(directory, "*.dll"))
            {
                if (loadedNames.Contains(Path.GetFileNameWithoutExtension(file)))
                {
                    continue;
                }
                Assembly assembly = null;
                try
                {
                    // A file that is not a loadable assembly is passed over silently.
                    assembly = Assembly.LoadFrom(file);
                }
                catch (Exception)
                {
                }
                if (assembly != null)
                {
                    yield return assembly;
                }
            }
        }
    }
}
