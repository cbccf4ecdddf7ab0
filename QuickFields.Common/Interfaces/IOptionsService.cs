using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// The user's options, by category and name (for example Prompts/ConfirmWhenDeletingDocuments).
    /// </summary>
    public interface IOptionsService
    {
        OptionsValueSet DefaultOptions { get; }

        void LoadOptions();

        void SaveOptions();

        /// <summary>A copy of the current options.</summary>
        OptionsValueSet GetOptions();

        /// <summary>Takes over the values the set holds; options it does not hold stay as they are.</summary>
        void SetOptions(OptionsValueSet options);

        T GetOption<T>(string category, string name);

        void SetOption<T>(string category, string name, T value);
    }
}
