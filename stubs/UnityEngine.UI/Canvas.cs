// Stand-in for Unity's UI types kept in namespace UnityEngine: RectTransform, Canvas, CanvasGroup, RenderMode,
// RectOffset. Screen-space model: under a screen-space-overlay canvas a RectTransform's world position is in
// screen pixels, and its rectangle (sizeDelta plus the stretched share of the parent) lies around it by pivot.
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f), _sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

        // the rectangle in local space, relative to the pivot
        public Rect rect
        {
            get
            {
                Vector2 parentSize = parent is RectTransform p ? p.rect.size : Vector2.zero;
                float w = _sizeDelta.x + (_anchorMax.x - _anchorMin.x) * parentSize.x;
                float h = _sizeDelta.y + (_anchorMax.y - _anchorMin.y) * parentSize.y;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        // the pivot's position relative to the anchor reference point in the parent's rectangle
        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 p = localPosition;
                Vector2 r = AnchorReference();
                return new Vector2(p.x - r.x, p.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference();
                localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z);
            }
        }

        private Vector2 AnchorReference()
        {
            if (!(parent is RectTransform p)) return Vector2.zero;
            Rect pr = p.rect;
            float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
            float ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
            return new Vector2(pr.x + ax * pr.width, pr.y + ay * pr.height);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private RenderMode _renderMode;
        public RenderMode renderMode { get => _renderMode; set { _renderMode = value; DriveRootRect(); } }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }

        public bool isRootCanvas => !transform.parent || !transform.parent.GetComponentInParent<Canvas>();

        private void Awake() => DriveRootRect();

        // a root overlay canvas covers the screen: centred on it, one unit per pixel
        internal void DriveRootRect()
        {
            if (renderMode != RenderMode.ScreenSpaceOverlay || !isRootCanvas || !(transform is RectTransform rt)) return;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.localScale = Vector3.one;
            rt.rotation = Quaternion.identity;
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    // UI objects always carry a RectTransform, so a CanvasGroup brings one (a UIView needs it)
    [RequireComponent(typeof(RectTransform))]
    public sealed class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;
        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        // false: no Graphic under this group is hit by the pointer raycast
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
    }
}
