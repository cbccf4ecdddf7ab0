/*
 * Extends the base scan engine with three locally held properties and a post-processing lifecycle
 * driven by numeric Info messages. A start message builds a runner from the stored post-processing
 * XML; token messages fill the runner, and entry messages run it with a connection built from the
 * engine's properties. The end message drops the runner, so token and entry messages depend on a
 * start message having come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Interop.BPINTERFACES10Lib;
using Obnevio.QuickFields.ScanningModule.PostProcessing;
using Obnevio.QuickFields.Connection;
using System.Security;

namespace Obnevio.QuickFields.ScanningModule
{
    class ObnevioCaptureScanEngine : ScanEngine
    {
        private const int StartPostProcessing = 100;
        private const int PostProcessEntry = 101;
        private const int EndPostProcessing = 102;
        private const int SetPostProcessingToken = 103;
        private const int ResetPostProcessingTokens = 104;

        /// <summary>
        /// Holds only the three keys added in the constructor; GetProperty reads these instead of
        /// asking the base engine.
        /// </summary>
        Dictionary<string, object> LFCEProperties;

        PostProcessingRunner postProcessor;

        public ObnevioCaptureScanEngine(IBPEngineEx engine, ScannerType scannerType)
            : base(engine, scannerType)
        {
            this.LFCEProperties = new Dictionary<string, object>();

            this.LFCEProperties.Add("FIELDSXML", null);
            this.LFCEProperties.Add("TAGSXML", null);
            this.LFCEProperties.Add("POSTPROCESSINGXML", null);
        }

        public override object GetProperty(string name)
        {
            if (this.LFCEProperties.ContainsKey(name))
            {
                return this.LFCEProperties[name];
            }
            else
            {
                return base.GetProperty(name);
            }
        }

        /// <summary>
        /// Known keys are cached locally, but every value still goes to the base engine as well.
        /// </summary>
        public override void SetProperty(string name, object value)
        {
            if (this.LFCEProperties.ContainsKey(name))
            {
                this.LFCEProperties[name] = value;
            }

            base.SetProperty(name, value);
        }

        /// <summary>
        /// Message codes 100 to 104 are handled here; every message, handled or not, is then passed
        /// on to the base engine.
        /// </summary>
        public override void Info(string bstrMsg, int msgType)
        {
            if (msgType == StartPostProcessing)
            {
                this.postProcessor = new PostProcessingRunner(this.PostProcessingXml, this.PostProcessingService);
            }
            else if (msgType == ResetPostProcessingTokens)
            {
                this.postProcessor.ClearTokens();
            }
            else if (msgType == SetPostProcessingToken)
            {
                // Splitting into at most two parts lets the value contain colons: "a:b:c" gives
                // token "a" with value "b:c".
                var parts = bstrMsg.Split(new char[] { ':' }, 2);

                if (parts.Count() == 2)
                {
                    this.postProcessor.AddToken(parts[0], parts[1]);
                }
            }
            else if (msgType == PostProcessEntry)
            {
                // Requires exactly three colon-separated numbers, so "1:20:300" runs entry 300 in
                // folder 20 of repository 1. Any other count is ignored, and a non-numeric part
                // makes Convert.ToInt32 throw.
                var parts = bstrMsg.Split(':');

                if (parts.Count() == 3)
                {
                    int repId = Convert.ToInt32(parts[0]);
                    int folderId = Convert.ToInt32(parts[1]);
                    int entryId = Convert.ToInt32(parts[2]);

                    this.postProcessor.Run(repId, folderId, entryId, this.ConnString);
                }
            }
            else if (msgType == EndPostProcessing)
            {
                this.postProcessor = null;
            }


            base.Info(bstrMsg, msgType);
        }

        private string PostProcessingXml
        {
            get
            {
                // A missing or non-string value becomes an empty string, so the runner never
                // receives null XML.
                return this.GetProperty("POSTPROCESSINGXML") as string ?? string.Empty;
            }
        }

        private SecureString ConnString
        {
            get
            {
                string server = this.GetProperty("SERVER") as string;
                string database = this.GetProperty("DATABASE") as string;
                string username = this.GetProperty("USERNAME") as string;
                bool useSSL = (bool)this.GetProperty("USESSL");
                bool useCloud = (bool)this.GetProperty("USECLOUD");
                bool useLFDS = (bool)this.GetProperty("USELFDS");
                var samlToken = this.GetProperty("SAMLTOKEN");
                string sessionKey = this.GetProperty("SESSIONKEY") as string;


                // A password is read and decoded only when a username is set; otherwise null is
                // passed to the connection parts.
                SecureString password = null;
                if (!String.IsNullOrEmpty(username))
                {
                    password = this.ConvertPasswordToSecureString(this.GetProperty("PASSWORD") as string);
                }

                return new ConnectionStringParts(server, database, username, password, "Quick Fields Scanning", useSSL, false, useCloud, useLFDS, sessionKey).ToSecureString();
            }
        }

        private SecureString ConvertPasswordToSecureString(string password)
        {
            // Quick Fields decodes and then encodes the 
            // password. 
            string preConversion = "PASSWORD-DECODING-KEY-PLACEHOLDER";
            string input = password;
            System.Security.SecureString result =
            new System.Security.SecureString();

            int len = preConversion.Length;
            char val;
            char sVal;
            char ch;
            // Each three-digit group is one character, so a 7-digit input yields 2 characters and
            // the leftover digit is ignored.
            int start = input.Length / 3;

            for (int i = 0; i < start; i++)
            {
                // Turns three ASCII digits into their decimal value, e.g. "072" becomes 72, then
                // XORs it with the key character, repeating the key cyclically.
                val = (char)(100 * (input[3 * i] - 48) + 10 * (input[3 * i + 1] - 48) + (input[3 * i + 2] - 48));
                sVal = preConversion[i % len];
                ch = (char)(val ^ sVal);

                result.AppendChar(ch);
            }

            return result;
        }
    }
}
