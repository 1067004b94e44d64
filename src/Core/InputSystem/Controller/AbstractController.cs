/*
 * Base for input devices that report a pointing position and press or release of the click and
 * back inputs. On awake it keeps the first cursor found in its hierarchy.
 */
using ValroBex.Core.InputSystem.Cursor;
using JetBrains.Annotations;

namespace ValroBex.Core.InputSystem.Controller
{
    public abstract class AbstractController : AbstractSceneObject
    {
        [CanBeNull]
        public AbstractCursor Cursor { get; protected set; }

        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            // Cursor stays null when no cursor exists under this object.
            Cursor = GetComponentInChildren<AbstractCursor>();
        }

        public abstract UnityEngine.Vector3 PositionPointing { get; }
        public abstract bool IsClickDown { get; }
        public abstract bool IsClickUp { get; }
        public abstract bool IsBackDown { get; }
        public abstract bool IsBackUp { get; }
    }
}
