using JetBrains.Annotations;

namespace ValroBex.Core.InputSystem.Cursor
{
    /// <summary>
    /// Base Cursor class that defines the basic interface all Raycast cursors like <see cref="TargetCursor"/> types must implement.
    /// A Cursor is a 3D gameobject that is shown in space by the <see cref="ValroBex.Core.InputSystem.Controller.AbstractController"/>
    /// based on the <see cref="ValroBex.Core.InputSystem.InputModule.XRInputModule"/> raycasting results.
    /// </summary>
    public abstract class AbstractCursor : AbstractSceneObject
    {
        protected override void StartComponent()
        {
            base.StartComponent();
            DrawIdle();
        }

        /// <summary>
        /// Deflate / Fade out the reticle if there is not a valid target detected. Do nothing if it's already hidden.
        /// </summary>
        public abstract void DrawIdle();

        /// <summary>
        /// Inflate / Fade in the reticle when a valid target is detected. Do nothing if it's already shown.
        /// </summary>
        public abstract void DrawActive();
    }
}
