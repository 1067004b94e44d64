/*
 * Cursor made of two child reticle images. Idle shows the small reticle and shrinks the large one
 * to zero, active does the reverse, both animated with a 0.5 duration. The base class draws idle
 * at Start, after Awake has found the images.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace ValroBex.Core.InputSystem.Cursor
{
    public class TargetCursor : AbstractCursor
    {
        public CursorComponent ImageSmallReticle;
        public CursorComponent ImageLargeReticle;

        protected override void AwakeComponent()
        {
            base.AwakeComponent();

            // The children must be named exactly SmallReticle and LargeReticle, or Find returns
            // null and this line fails.
            ImageSmallReticle = Transform.Find("SmallReticle").GetComponent<CursorComponent>();
            ImageLargeReticle = Transform.Find("LargeReticle").GetComponent<CursorComponent>();
        }

        public override void DrawIdle()
        {
            ImageSmallReticle.ScaleAnimation(ImageSmallReticle.OriginalScale, 0.5f);
            ImageLargeReticle.ScaleAnimation(Vector3.zero, 0.5f);
        }

        public override void DrawActive()
        {
            ImageSmallReticle.ScaleAnimation(Vector3.zero, 0.5f);
            ImageLargeReticle.ScaleAnimation(ImageLargeReticle.OriginalScale, 0.5f);
        }
    }
}
