// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO* methods the project calls on engine components,
// each a tween of one property from its value when the tween starts to the end value.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new ValueTweener<float>(target, () => target.alpha, v => target.alpha = v, endValue, duration, Lerp.Float);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            new ValueTweener<Color>(target, () => target.color, v => target.color = v, endValue, duration, Lerp.Col);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            new ValueTweener<float>(target, () => target.localScale.y, v =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x, v, s.z);
            }, endValue, duration, Lerp.Float);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            new ValueTweener<float>(target, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, v, p.z);
            }, endValue, duration, Lerp.Float);

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            Vector3[] waypoints = (Vector3[])path.Clone();
            return new ValueTweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero,
                duration, (start, _, t) => Lerp.Path(start, waypoints, t, pathType));
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            new ValueTweener<Vector2>(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Lerp.V2);

        public static Tweener DOMinSize(this LayoutElement target, Vector2 endValue, float duration) =>
            new ValueTweener<Vector2>(target, () => new Vector2(target.minWidth, target.minHeight), v =>
            {
                target.minWidth = v.x;
                target.minHeight = v.y;
            }, endValue, duration, Lerp.V2);
    }
}
