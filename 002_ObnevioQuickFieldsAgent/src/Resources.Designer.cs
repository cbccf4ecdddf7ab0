namespace Obnevio.QuickFields.Agent {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Obnevio.QuickFields.Agent.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Agent error {0}..
        /// </summary>
        internal static string AgentError_Unknown {
            get {
                return ResourceManager.GetString("AgentError_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Completed.
        /// </summary>
        internal static string InstanceStatus_Completed {
            get {
                return ResourceManager.GetString("InstanceStatus_Completed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string InstanceStatus_Error {
            get {
                return ResourceManager.GetString("InstanceStatus_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inactive.
        /// </summary>
        internal static string InstanceStatus_Inactive {
            get {
                return ResourceManager.GetString("InstanceStatus_Inactive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Killed.
        /// </summary>
        internal static string InstanceStatus_Killed {
            get {
                return ResourceManager.GetString("InstanceStatus_Killed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string InstanceStatus_None {
            get {
                return ResourceManager.GetString("InstanceStatus_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Queued.
        /// </summary>
        internal static string InstanceStatus_Queued {
            get {
                return ResourceManager.GetString("InstanceStatus_Queued", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Running.
        /// </summary>
        internal static string InstanecStatus_Running {
            get {
                return ResourceManager.GetString("InstanecStatus_Running", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Monitoring the session runner..
        /// </summary>
        internal static string MonitorRunning {
            get {
                return ResourceManager.GetString("MonitorRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instance {0} of schedule {1}..
        /// </summary>
        internal static string MonitorStats {
            get {
                return ResourceManager.GetString("MonitorStats", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status changed to {0}..
        /// </summary>
        internal static string MonitorStatus {
            get {
                return ResourceManager.GetString("MonitorStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The schedule in file {0} has the invalid name "{1}"; its invalid characters are replaced by underscores..
        /// </summary>
        internal static string ScheduleNameInvalid {
            get {
                return ResourceManager.GetString("ScheduleNameInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The session reference in file {0} has the invalid name "{1}"; the file name is used instead..
        /// </summary>
        internal static string SessionReferenceNameInvalid {
            get {
                return ResourceManager.GetString("SessionReferenceNameInvalid", resourceCulture);
            }
        }
    }
}
