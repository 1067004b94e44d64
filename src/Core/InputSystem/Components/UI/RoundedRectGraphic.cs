using UnityEngine.UI;

namespace ValroBex.Core.InputSystem.Components.UI
{
    /// <summary>
    /// The background graphic of labels: a rectangle with rounded corners.
    /// </summary>
    public class RoundedRectGraphic : Graphic
    {
    }
}
