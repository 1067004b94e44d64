/*
 * Reports the running platform as a PlatformType and maps a PlatformType back to a Unity
 * RuntimePlatform. Platform converts Application.platform through ToPlatformType on every read,
 * and ToUnityRuntimePlatform picks the player runtime for each desktop platform.
 */
namespace ValroBex.Foundation
{
    using UnityEngine;

    public sealed class App
    {
        public static PlatformType Platform
        {
            get
            {
                return Application.platform.ToPlatformType();
            }
        }
    }
    
    public static class PlatformTypeExtension
    {
        public static RuntimePlatform ToUnityRuntimePlatform(this PlatformType platformType)
        {
            switch (platformType)
            {
                case PlatformType.Android:
                    return RuntimePlatform.Android;
                case PlatformType.iOS:
                    return RuntimePlatform.IPhonePlayer;
                case PlatformType.Windows:
                    return RuntimePlatform.WindowsPlayer;
                case PlatformType.macOS:
                    return RuntimePlatform.OSXPlayer;
                // Any other PlatformType falls back to Android.
                default:
                    return RuntimePlatform.Android;
            }
        }
    }
}
