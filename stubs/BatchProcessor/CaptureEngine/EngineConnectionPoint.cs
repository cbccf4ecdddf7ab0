// Stands in for the capture engines' COM event plumbing: the connection point through which the
// engine's event sinks (_IBPEngineExEvents) are advised and unadvised.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor.CaptureEngine
{
    public class EngineConnectionPoint : IConnectionPoint
    {
        private readonly IConnectionPointContainer container;
        private readonly Dictionary<int, _IBPEngineExEvents> sinks = new Dictionary<int, _IBPEngineExEvents>();
        private int nextCookie = 1;

        public EngineConnectionPoint(IConnectionPointContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// The sinks advised now, in the order they were advised.
        /// </summary>
        public IList<_IBPEngineExEvents> Sinks
        {
            get
            {
                lock (sinks)
                {
                    return new List<_IBPEngineExEvents>(sinks.Values);
                }
            }
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(_IBPEngineExEvents).GUID;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = container;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            var sink = pUnkSink as _IBPEngineExEvents;
            if (sink == null)
            {
                // A sink lacking the event interface throws InvalidCastException (HRESULT
                // E_NOINTERFACE) here, where the COM Advise contract returns
                // CONNECT_E_CANNOTCONNECT.
                throw new InvalidCastException("The sink does not implement the engine events.");
            }
            lock (sinks)
            {
                pdwCookie = nextCookie++;
                sinks.Add(pdwCookie, sink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (sinks)
            {
                if (!sinks.Remove(dwCookie))
                {
                    // An unknown cookie gives E_INVALIDARG through ArgumentException, where COM
                    // Unadvise returns CONNECT_E_NOCONNECTION.
                    throw new ArgumentException("No sink is advised with this cookie.", "dwCookie");
                }
            }
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotImplementedException();
        }
    }
}
