// Stand-in for Odin Inspector (Sirenix.OdinInspector): the inspector attributes the project uses (editor-only, no
// behaviour in the player) and SerializedMonoBehaviour, which in the player is a plain MonoBehaviour.
using System;

namespace Sirenix.OdinInspector
{
    public enum InfoMessageType { None, Info, Warning, Error }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public abstract class OdinAttribute : Attribute { }

    public sealed class FoldoutGroupAttribute : OdinAttribute
    {
        public float Order;
        public FoldoutGroupAttribute(string groupName, float order = 0f) { Order = order; }
        public FoldoutGroupAttribute(string groupName, bool expanded, float order = 0f) : this(groupName, order) { }
    }

    public sealed class ShowIfAttribute : OdinAttribute
    {
        public ShowIfAttribute(string condition) { }
    }

    public sealed class InfoBoxAttribute : OdinAttribute
    {
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info) { }
    }

    public sealed class RequiredAttribute : OdinAttribute
    {
        public RequiredAttribute(string errorMessage = null) { }
    }

    public sealed class TitleAttribute : OdinAttribute
    {
        public TitleAttribute(string title) { }
    }

    public sealed class ButtonAttribute : OdinAttribute
    {
        public ButtonAttribute(string name = null) { }
    }

    public sealed class MinValueAttribute : OdinAttribute
    {
        public MinValueAttribute(double minValue) { }
    }

    public sealed class MaxValueAttribute : OdinAttribute
    {
        public MaxValueAttribute(double maxValue) { }
    }

    public sealed class MultiLinePropertyAttribute : OdinAttribute
    {
        public MultiLinePropertyAttribute(int lines = 3) { }
    }

    public sealed class ShowInInspectorAttribute : OdinAttribute { }
    public sealed class IndentAttribute : OdinAttribute { }
    public sealed class DrawWithUnityAttribute : OdinAttribute { }
    public sealed class ReadOnlyAttribute : OdinAttribute { }
    public sealed class HideInEditorModeAttribute : OdinAttribute { }
    public sealed class HideLabelAttribute : OdinAttribute { }
    public sealed class DisplayAsStringAttribute : OdinAttribute { }
    public sealed class InlineEditorAttribute : OdinAttribute { }

    public abstract class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }
}

namespace Sirenix.Utilities
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhitespace(this string str) => string.IsNullOrWhiteSpace(str);
    }
}
