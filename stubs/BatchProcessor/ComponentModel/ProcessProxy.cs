// Stands in for the batch-processing designer's SDK: the design-time proxy of a process, with the
// tokens it declares (Obnevio.BatchProcessor.ComponentModel.ProcessProxy, Token, TokenType).
using System;
using System.Collections.Generic;

namespace Obnevio.BatchProcessor.ComponentModel
{
    [Flags]
    public enum TokenType
    {
        String = 0x1,
        Boolean = 0x2,
        DateTime = 0x4,
        Array = 0x100
    }

    public class Token
    {
        public Token(string name, TokenType tokenType, ProcessProxy parent, string parentName, bool isProcessToken)
        {
            Name = name;
            TokenType = tokenType;
        }

        public string Name { get; private set; }

        public TokenType TokenType { get; private set; }
    }

    public class ProcessProxy
    {
        private readonly List<Token> tokens = new List<Token>();

        public string Name { get; set; }

        public IList<Token> Tokens
        {
            get { return tokens; }
        }

        public void AddToken(Token token)
        {
            tokens.Add(token);
        }
    }

    /// <summary>
    /// Names the resource shown as an image of a process in the designer.
    /// </summary>
    public abstract class ProcessImageAttribute : Attribute
    {
        protected ProcessImageAttribute(string resourceId)
        {
            ResourceId = resourceId;
        }

        public string ResourceId { get; private set; }

        public object Image
        {
            get { return GetObject(); }
        }

        protected virtual object GetObject()
        {
            return null;
        }
    }

    /// <summary>
    /// Names the resource shown as the "before" image of a process in the designer.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class BeforeProcessImageAttribute : ProcessImageAttribute
    {
        public BeforeProcessImageAttribute(string resourceId) : base(resourceId) { }
    }

    /// <summary>
    /// Names the resource shown as the "after" image of a process in the designer.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class AfterProcessImageAttribute : ProcessImageAttribute
    {
        public AfterProcessImageAttribute(string resourceId) : base(resourceId) { }
    }
}
