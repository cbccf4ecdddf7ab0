using System.Collections.Generic;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// The PDF process as the field proxies see it when they resolve their values and publish
    /// their tokens (BPPDFProcessor.ReadPDFProcess).
    /// </summary>
    public interface IPDFFieldProcess
    {
        string ResolveToken(IBPContext context, string input);

        IBPToken CreateToken(IBPTokenManager tokenManager, string name, object value);

        IBPToken AddMVToken(IBPTokenManager tokenManager, string name, List<object> value);
    }
}
