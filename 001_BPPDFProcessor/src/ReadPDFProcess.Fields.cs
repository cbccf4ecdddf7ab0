using System.Collections.Generic;
using Interop.BPINTERFACES10Lib;
using Obnevio.QuickFields.Processes.PDF;

namespace BPPDFProcessor
{
    /// <summary>
    /// What is done to the PDF after its fields are read. The values are those stored in the
    /// PDFPostProcess element.
    /// </summary>
    public enum PDFPostProcessType
    {
        None = 0,
        MakeReadOnly = 1,
        Flatten = 2
    }

    public partial class ReadPDFProcess : IPDFFieldProcess
    {
        private PDFProperties options;
        /// <summary>
        /// Set when LoadProperties fails; every later OnProcess returns false.
        /// </summary>
        private bool loadError;
        private PDFPostProcessType postProcessType = PDFPostProcessType.None;
        private IBPStatusMessages statusMessages;
        /// <summary>
        /// The tokens made for the current document.
        /// </summary>
        private List<IBPToken> cachedTokens;
        private string currentPDFPath;
        /// <summary>
        /// Whether each token made is also reported as a status message.
        /// </summary>
        private bool addTokenMessages;

        string IPDFFieldProcess.ResolveToken(IBPContext context, string input)
        {
            return ResolveToken(context, input);
        }

        IBPToken IPDFFieldProcess.CreateToken(IBPTokenManager tokenManager, string name, object value)
        {
            return CreateToken(tokenManager, name, value);
        }

        IBPToken IPDFFieldProcess.AddMVToken(IBPTokenManager tokenManager, string name, List<object> value)
        {
            return AddMVToken(tokenManager, name, value);
        }
    }
}
