// Stands in for the batch-processing engine's SDK: Obnevio.BatchProcessor.ComponentModel.BPProcess,
// the base class of process plug-ins. The engine creates a process by its ProgId, hands it its
// settings (LoadProperties) and runs it on each document or page (IBPProcessEx.Process).
using System;
using System.Runtime.InteropServices;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public abstract class BPProcess : IBPProcessEx
    {
        private readonly PageRange pageRange = new PageRange();
        private readonly ZoneManager zoneManager = new ZoneManager();

        protected BPProcess()
            : this(false)
        {
        }

        /// <param name="usesZones">Whether the process reads zones from its settings.</param>
        protected BPProcess(bool usesZones)
        {
        }

        public string Name { get; set; }

        /// <summary>
        /// When set, token names are trimmed before tokens are made.
        /// </summary>
        public bool AutoFormatTokenNames { get; set; }

        public PageRange PageRange
        {
            get { return pageRange; }
        }

        public ZoneManager ZoneManager
        {
            get { return zoneManager; }
        }

        public virtual void LoadProperties(IBPXMLMarkup pXMLMarkup)
        {
        }

        public virtual void SaveProperties(IBPXMLMarkup pXMLMarkup)
        {
        }

        /// <summary>
        /// The engine's run call: pages outside the page range are passed over.
        /// </summary>
        public bool Process(IBPContext pContext)
        {
            if (pContext.Page != null && !pageRange.Contains(pContext.Page.GetPageNumber()))
            {
                return true;
            }

            return OnProcess(pContext);
        }

        protected abstract bool OnProcess(IBPContext context);

        object IBPProcessEx.GetProperty(string name)
        {
            return GetCustomProperty(name);
        }

        void IBPProcessEx.SetProperty(string name, object value)
        {
            SetCustomProperty(name, value);
        }

        protected virtual object GetCustomProperty(string propertyName)
        {
            throw new COMException("Invalid property: " + propertyName);
        }

        protected virtual void SetCustomProperty(string propertyName, object propertyValue)
        {
            throw new COMException("Invalid property: " + propertyName);
        }

        protected IBPToken CreateToken(string name)
        {
            return new BPToken(FormatTokenName(name));
        }

        protected virtual IBPToken CreateToken(string name, object value, BPTokenDataType tokenType)
        {
            return NewToken(name, value, tokenType);
        }

        protected virtual IBPToken CreateToken(string name, string value, BPTokenDataType tokenType)
        {
            return NewToken(name, value, tokenType);
        }

        /// <summary>
        /// Adds a process token; booleans get the boolean data type, anything else string.
        /// </summary>
        protected IBPToken AddToken(IBPTokenManager tokenManager, string name, object value)
        {
            return AddToken(tokenManager, name, value, value is bool ? BPTokenDataType.bpTokenDataTypeBoolean : BPTokenDataType.bpTokenDataTypeString, BPTokenType.bpTokenTypeProcess);
        }

        protected IBPToken AddToken(IBPTokenManager tokenManager, string name, object value, BPTokenDataType dataType, BPTokenType tokenType)
        {
            IBPToken token = value is string ? CreateToken(name, (string)value, dataType) : CreateToken(name, value, dataType);
            token.TokenType = (int)tokenType;
            tokenManager.AddToken(token);
            return token;
        }

        protected void PrintMessage(string message, IBPStatusMessages messages, BPStatusMessageType messageType)
        {
            if (messages != null)
            {
                messages.AddMessage(message, messageType);
            }
        }

        protected void PrintInformationMessage(string message, IBPPageEx page)
        {
            if (page != null)
            {
                PrintMessage(message, page.GetStatusMessages(), BPStatusMessageType.bpStatusTypeInformation);
            }
        }

        /// <summary>
        /// Replaces %(Name) tokens in the input by the values of the context's tokens.
        /// </summary>
        protected string ResolveTokens(IBPContext context, string input)
        {
            IBPTokenManager tokenManager = context.Document != null ? context.Document.GetTokenManager() : context.Page != null ? context.Page.GetTokenManager() : null;
            if (tokenManager == null)
            {
                return input;
            }

            using (var resolver = new BPTokenResolver(tokenManager))
            {
                return resolver.ResolveTokens(input);
            }
        }

        private IBPToken NewToken(string name, object value, BPTokenDataType tokenType)
        {
            var token = new BPToken(FormatTokenName(name));
            token.DataType = tokenType;
            token.TokenValueEx = value;
            return token;
        }

        private string FormatTokenName(string name)
        {
            return AutoFormatTokenNames && name != null ? name.Trim() : name;
        }
    }
}
