// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.ModuleInitializer: finds the module's type (by its
// assembly-qualified name, else in the assembly file the catalog names), creates it through the service locator
// (so its constructor gets the container's services) and calls IModule.Initialize.
using System;
using System.Globalization;
using System.Reflection;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Logging;

namespace Microsoft.Practices.Prism.Modularity
{
    public class ModuleInitializer : IModuleInitializer
    {
        private readonly IServiceLocator serviceLocator;
        private readonly ILoggerFacade loggerFacade;

        public ModuleInitializer(IServiceLocator serviceLocator, ILoggerFacade loggerFacade)
        {
            if (serviceLocator == null)
            {
                throw new ArgumentNullException("serviceLocator");
            }
            if (loggerFacade == null)
            {
                throw new ArgumentNullException("loggerFacade");
            }
            this.serviceLocator = serviceLocator;
            this.loggerFacade = loggerFacade;
        }

        public void Initialize(ModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
            {
                throw new ArgumentNullException("moduleInfo");
            }
            IModule moduleInstance = null;
            try
            {
                moduleInstance = CreateModule(moduleInfo);
                moduleInstance.Initialize();
            }
            catch (Exception ex)
            {
                HandleModuleInitializationError(moduleInfo, moduleInstance != null ? moduleInstance.GetType().Assembly.FullName : null, ex);
            }
        }

        /// <summary>
        /// This stub logs the error and throws an InvalidOperationException, where Prism throws a
        /// ModuleInitializeException.
        /// </summary>
        public virtual void HandleModuleInitializationError(ModuleInfo moduleInfo, string assemblyName, Exception exception)
        {
            string message = string.Format(CultureInfo.CurrentCulture,
                "An exception occurred while initializing module '{0}'{1}: {2}", moduleInfo.ModuleName,
                assemblyName != null ? " from assembly " + assemblyName : string.Empty, exception.Message);
            loggerFacade.Log(message, Category.Exception, Priority.High);
            throw new InvalidOperationException(message, exception);
        }

        protected virtual IModule CreateModule(ModuleInfo moduleInfo)
        {
            Type moduleType = Type.GetType(moduleInfo.ModuleType);
            // This stub loads the assembly from Ref itself. In Prism, the module manager's type
            // loaders load the assembly before the initializer runs, and the initializer only
            // resolves the type name.
            if (moduleType == null && !string.IsNullOrEmpty(moduleInfo.Ref))
            {
                Assembly assembly = Assembly.LoadFrom(new Uri(moduleInfo.Ref).LocalPath);
                string typeName = moduleInfo.ModuleType.Split(',')[0].Trim();
                moduleType = assembly.GetType(typeName);
            }
            if (moduleType == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                    "Unable to retrieve the module type {0} from the loaded assemblies.", moduleInfo.ModuleType));
            }
            return (IModule)serviceLocator.GetInstance(moduleType);
        }
    }
}
