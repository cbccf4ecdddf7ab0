// Stands in for the batch-processing designer: LFSOException, a repository COM error with the repository's own
// error number (kept in the low 16 bits of the HRESULT of FACILITY_ITF errors).
using System;
using System.Runtime.InteropServices;

namespace Obnevio.BatchProcessor
{
    public class LFSOException : Exception
    {
        private const int FacilityItf = 0x0004;

        public LFSOException(COMException exception)
            : base(exception.Message, exception)
        {
            ErrorCode = exception.ErrorCode & 0xFFFF;
        }

        public int ErrorCode { get; private set; }

        public static bool IsLFSOException(COMException exception)
        {
            return exception != null && ((exception.ErrorCode >> 16) & 0x1FFF) == FacilityItf && exception.ErrorCode < 0;
        }
    }
}
