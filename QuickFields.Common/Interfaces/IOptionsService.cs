namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// The user's options, kept by section and key.
    /// </summary>
    public interface IOptionsService
    {
        T GetOption<T>(string section, string key);

        void SetOption<T>(string section, string key, T value);
    }
}
