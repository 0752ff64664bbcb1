/*
 * Platform key-value store that reads, writes and clears string settings by name.
 */
namespace CalraNex
{
    public interface IPlatformPreferences
    {
        string GetSettings(string setting);
        void SaveSettings(string setting, string valor);
        void Clear();
    }
}
