// Replacement for the Xam.Plugins.Settings library (Refractored.Xam.Settings.Abstractions): ISettings, the app's key-value settings.
namespace Refractored.Xam.Settings.Abstractions
{
    /// <summary>Typed values kept under string keys.</summary>
    public interface ISettings
    {
        /// <summary>The value stored under the key, or defaultValue itself when the key is missing.</summary>
        T GetValueOrDefault<T>(string key, T defaultValue = default(T));

        /// <summary>Stores the value under the key; true when it was stored.</summary>
        bool AddOrUpdateValue<T>(string key, T value);
    }
}
