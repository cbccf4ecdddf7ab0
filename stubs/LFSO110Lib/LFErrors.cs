// Stands in for the repository's COM interop library LFSO110Lib: the COM errors it raises. A repository error
// number is carried in the low 16 bits of an HRESULT of FACILITY_ITF (0x8004xxxx).
using System.Runtime.InteropServices;

namespace LFSO110Lib
{
    internal static class LFErrors
    {
        public const int EntryNotFound = 9001;
        public const int TemplateNotFound = 9015;
        public const int FieldNotFound = 9016;
        public const int TagNotFound = 9077;
        public const int StampDoesNotExist = 9120;
        public const int BadLogin = 9013;
        public const int RepositoryNotFound = 9003;

        public static COMException Create(int errorNumber, string message)
        {
            return new COMException(message, unchecked((int)0x80040000) | errorNumber);
        }
    }
}
