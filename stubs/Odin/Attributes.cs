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
        public string GroupName;
        public bool Expanded;
        public float Order;
        public FoldoutGroupAttribute(string groupName, float order = 0f) { GroupName = groupName; Order = order; }
        public FoldoutGroupAttribute(string groupName, bool expanded, float order = 0f) : this(groupName, order) { Expanded = expanded; }
    }

    public sealed class ShowIfAttribute : OdinAttribute
    {
        public string Condition;
        public ShowIfAttribute(string condition) { Condition = condition; }
    }

    public sealed class InfoBoxAttribute : OdinAttribute
    {
        public string Message;
        public InfoMessageType InfoMessageType;
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info)
        {
            Message = message;
            InfoMessageType = infoMessageType;
        }
    }

    public sealed class RequiredAttribute : OdinAttribute
    {
        public string ErrorMessage;
        public RequiredAttribute(string errorMessage = null) { ErrorMessage = errorMessage; }
    }

    public sealed class TitleAttribute : OdinAttribute
    {
        public string Title;
        public TitleAttribute(string title) { Title = title; }
    }

    public sealed class ButtonAttribute : OdinAttribute
    {
        public string Name;
        public ButtonAttribute(string name = null) { Name = name; }
    }

    public sealed class MinValueAttribute : OdinAttribute
    {
        public double MinValue;
        public MinValueAttribute(double minValue) { MinValue = minValue; }
    }

    public sealed class MaxValueAttribute : OdinAttribute
    {
        public double MaxValue;
        public MaxValueAttribute(double maxValue) { MaxValue = maxValue; }
    }

    public sealed class MultiLinePropertyAttribute : OdinAttribute
    {
        public int Lines;
        public MultiLinePropertyAttribute(int lines = 3) { Lines = lines; }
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
