/*
 * Turns a numbered agent error code into its message and wraps it in an InvalidOperationException.
 * The text comes from the localized resources, and there is a fallback text for codes that have no
 * resource.
 */
namespace Obnevio.QuickFields.Agent.Runtime
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Messages of the numbered agent errors; the text of code N is the resource AgentError_N.
    /// </summary>
    public static class AgentErrors
    {
        public static string Format(int agentErrorCode, params object[] args)
        {
            // The invariant culture keeps the resource key fixed in every culture, so code 301
            // always looks up "AgentError_301".
            string message = Resources.ResourceManager.GetString("AgentError_" + agentErrorCode.ToString(CultureInfo.InvariantCulture), Resources.Culture);
            if (message == null)
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.AgentError_Unknown, agentErrorCode);
            }
            // With no arguments the resource text is returned untouched, so braces in it are never
            // parsed as format items.
            if (args != null && args.Length > 0)
            {
                message = string.Format(CultureInfo.CurrentCulture, message, args);
            }
            return message;
        }

        public static InvalidOperationException NewInvalidOperationException(int agentErrorCode, params object[] args)
        {
            return new InvalidOperationException(Format(agentErrorCode, args));
        }
    }
}
