namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    using Obnevio.BatchProcessor.ComponentModel;
    using System;

    internal class EngineInfo : BaseScriptObject, IQFEngineInfo
    {
        /// <summary>
        /// Gets the name of the currently selected scanning engine.
        /// </summary>
        public string EngineName
        {
            get { return Obnevio.BatchProcessor.BPManager.Instance.CurrentSession.EngineManager.CurrentEngineName; }
        }

        /// <summary>
        /// Gets if the scanning engine is started and running.
        /// </summary>
        public bool IsEngineRunning
        {
            get { return Obnevio.BatchProcessor.BPManager.Instance.CurrentSession.EngineManager.IsEngineRunning; }
        }

        /// <summary>
        /// Gets the directory that is being monitored by the scanning engine.
        /// </summary>
        public string EngineDirectory
        {
            // Throws when there is no session or no current engine, unlike RetrieveEngineDetails,
            // which returns null.
            get { return Obnevio.BatchProcessor.BPManager.Instance.CurrentSession.EngineManager.CurrentEngine.ScanDirectory; }
        }

        /// <summary>
        /// Retrieves details about the currently selected scanning engine.
        /// </summary>
        /// <returns>Returns <see cref="Obnevio.QuickFields.Scripting.Engines.LFCEEngineDetails"/> if the scanning engine is a Obnevio Scanning Engine,
        /// <see cref="Obnevio.QuickFields.Scripting.Engines.UCEngineDetails"/> if the scanning engine is a Obnevio File System Engine.
        /// </returns>
        public object RetrieveEngineDetails()
        {
            if (Obnevio.BatchProcessor.BPManager.Instance.CurrentSession == null)
                return null;

            EngineProxy ep = Obnevio.BatchProcessor.BPManager.Instance.CurrentSession.EngineManager.CurrentEngine;
            if (ep != null)
            {
                Type type = ep.GetType();
                // The engine kind is chosen by exact runtime type name; any other proxy type gives
                // null.
                if (type.Name == "UniversalCaptureProxy")
                {
                    return new Engines.UCEngineDetails(ep);
                }
                else if (type.Name == "CaptureEngineProxy")
                {
                    return new Engines.LFCEEngineDetails(ep);
                }
            }
            return null;
        }
    }
}
