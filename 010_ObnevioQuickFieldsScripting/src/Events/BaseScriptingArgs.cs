namespace Obnevio.QuickFields.Scripting.Events
{
    using System;

    /// <summary>
    /// Exposes data common to many scripting events. All scripting events deriving from this class are automatically
    /// marshalled across AppDomains when used in push scripting implementations.
    /// </summary>
    public class BaseScriptingArgs : MarshalByRefObject
    {
        /// <summary>
        /// Gets an instance of the QFAPI class.
        /// </summary>
        public QFAPI API
        {
            // The instance is fetched on each read, so all event arguments share the one QFAPI
            // object.
            get { return QFAPI.Instance; }
        }

        /// <summary>
        /// Results in the object serving indefinitely without lifetime leasing.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override object InitializeLifetimeService()
        {
            // A null lease means the remoting proxy never expires while a script holds it across
            // AppDomains.
            return null;
        }
    }
}
