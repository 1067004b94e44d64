/*
 * Maps Unity's RuntimePlatform onto the smaller PlatformType set so callers can branch per
 * platform family. Editor and player builds of the same operating system map to the same value.
 */
using UnityEngine;

namespace ValroBex.Foundation
{
    public static class RuntimePlatformExtension
    {
        public static PlatformType ToPlatformType(this RuntimePlatform runtimePlatform)
        {
            switch (runtimePlatform)
            {
                case RuntimePlatform.Android:
                    return PlatformType.Android;
                case RuntimePlatform.IPhonePlayer:
                    return PlatformType.iOS;
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return PlatformType.macOS;
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    return PlatformType.Windows;
                // Every platform not listed, such as Linux or WebGL players, is reported as macOS,
                // so callers cannot tell those apart from a Mac.
                default:
                    return PlatformType.macOS; //Only to get the compiler happy
            }
        }
    }
}
