// Stands in for the maker's general library: Obnevio.ExceptionHandler, which records errors for diagnosis
// without showing them.
using System;
using System.Diagnostics;

namespace Obnevio
{
    public static class ExceptionHandler
    {
        public static void DiagnosticException(Exception exception)
        {
            Trace.TraceError("{0}", exception);
        }
    }
}
