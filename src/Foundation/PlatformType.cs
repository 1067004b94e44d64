/*
 * Platform families the code distinguishes, independent of Unity's own enum.
 */
namespace ValroBex.Foundation
{
    public enum PlatformType
    {
        iOS,
        Android,
        Windows,
        macOS
    }
}
