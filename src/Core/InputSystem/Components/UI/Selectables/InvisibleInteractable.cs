using UnityEngine.UI;

namespace ValroBex.Core.InputSystem.Components.UI.Selectables
{
    /// <summary>
    /// A graphic that draws nothing: it only gives a UI control an area that receives raycasts.
    /// </summary>
    public sealed class InvisibleInteractable : Graphic
    {
    }
}
