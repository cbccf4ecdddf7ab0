namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// A session variable as processes left it; DocumentClass is null for a variable of the whole session.
    /// </summary>
    public class RuntimeVariable
    {
        public RuntimeVariable(string name, string value, string documentClass)
        {
            Name = name;
            Value = value;
            DocumentClass = documentClass;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
        public string DocumentClass { get; private set; }
    }
}
