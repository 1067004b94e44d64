using ValroBex.Core.InputSystem.Components.UI;
using Sirenix.OdinInspector;

namespace ValroBex.UI
{
    /// <summary>
    /// A tooltip: a label on a background.
    /// </summary>
    public class UITooltipView : UIView
    {
        [FoldoutGroup(nameof(UITooltipView))]
        public UILabel Label;

        [FoldoutGroup(nameof(UITooltipView))]
        public UIImage Background;
    }
}
