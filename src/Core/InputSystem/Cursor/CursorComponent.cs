/*
 * UI image used for cursor parts; at runtime it loads the Materials/AlwaysOnTop material from
 * Resources.
 */
using JetBrains.Annotations;
using ValroBex.Core.InputSystem.Components.UI;
using UnityEngine;

namespace ValroBex.Core.InputSystem.Cursor
{
    public class CursorComponent : UIImage
    {
        protected override void AwakeComponent(bool isEditorMode)
        {
            base.AwakeComponent(isEditorMode);

            // In editor mode the material is left unchanged.
            if (isEditorMode)
                return;

            Material = Resources.Load<Material>("Materials/AlwaysOnTop");
        }
    }
}
