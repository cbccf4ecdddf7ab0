/*
 * Process exit codes: zero for success and a distinct nonzero code for each failure kind.
 */
namespace Obnevio.QuickFields.Connection
{
    public enum ExitCode
    {
        Success = 0,
        Failed = 1,
        Unauthorized = 2,
        InvalidArguments = 3
    }
}
