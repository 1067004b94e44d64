/*
 * Visual transition modes a selectable can use, including none.
 */
namespace ValroBex.Core.InputSystem.Components.UI.Selectables
{
    public enum TransitionType
    {
        Color,
        Sprite,
        Animation,
        None
    }
}
