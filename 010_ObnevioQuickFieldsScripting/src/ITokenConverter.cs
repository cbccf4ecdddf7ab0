namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// Converts a token value to its string form.
    /// </summary>
    public interface ITokenConverter
    {
        bool IsMultiValued { get; }

        string ConvertValue();

        /// <summary>
        /// Call this when IsMultiValued is true; otherwise call ConvertValue.
        /// </summary>
        string[] ConvertMultiValue();
    }
}
