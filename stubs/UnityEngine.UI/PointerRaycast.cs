// Stand-in for Unity's pointer raycasters (GraphicRaycaster and PhysicsRaycaster, UnityEngine.EventSystems), run
// by EventSystem.RaycastAll: every active Graphic with raycastTarget under an enabled root Canvas (whose
// CanvasGroups let raycasts through) is hit-tested by its RectTransform rectangle, then world objects by
// Camera.main's screen ray through Physics. Order: screen-space-overlay graphics first (higher canvas
// sortingOrder, later canvas, later in the hierarchy on top), then camera/world canvases and colliders nearest first.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public partial class EventSystem
    {
        private struct Candidate
        {
            public RaycastResult Result;
            public int Tier, CanvasIndex, Seq;
            public float Group;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Vector2 screen = eventData.position;
            var found = new List<Candidate>();
            Camera main = Camera.main;
            int canvasIndex = 0;
            foreach (Canvas canvas in FindObjectsOfType(typeof(Canvas)))
            {
                if (!canvas.isRootCanvas) continue;
                canvas.DriveRootRect();
                bool overlay = canvas.renderMode == RenderMode.ScreenSpaceOverlay;
                Camera cam = overlay ? null : canvas.worldCamera ? canvas.worldCamera : main;
                if (!overlay && !cam) continue;
                Ray ray = overlay ? default : cam.ScreenPointToRay(screen);
                int first = found.Count, depth = 0;
                CollectGraphics(canvas.transform, canvas, overlay, ray, screen, canvasIndex++, ref depth, found);
                // a camera/world canvas lies at the distance of its nearest hit graphic
                float group = float.MaxValue;
                for (int i = first; i < found.Count; i++) group = Mathf.Min(group, found[i].Result.distance);
                for (int i = first; i < found.Count; i++) { var c = found[i]; c.Group = overlay ? 0f : group; found[i] = c; }
            }
            if (main)
            {
                foreach (RaycastHit hit in Physics.RaycastAll(main.ScreenPointToRay(screen), Mathf.Infinity))
                {
                    found.Add(new Candidate
                    {
                        Tier = 1, Group = hit.distance, CanvasIndex = -1,
                        Result = new RaycastResult
                        {
                            gameObject = hit.collider.gameObject, distance = hit.distance, depth = -1
                        }
                    });
                }
            }
            for (int i = 0; i < found.Count; i++) { var c = found[i]; c.Seq = i; found[i] = c; }
            found.Sort((a, b) =>
            {
                int r = a.Tier.CompareTo(b.Tier);
                if (r == 0) r = a.Group.CompareTo(b.Group);
                if (r == 0) r = b.Result.sortingOrder.CompareTo(a.Result.sortingOrder);
                if (r == 0) r = b.CanvasIndex.CompareTo(a.CanvasIndex);
                if (r == 0) r = b.Result.depth.CompareTo(a.Result.depth);
                return r != 0 ? r : a.Seq.CompareTo(b.Seq);
            });
            foreach (var c in found) raycastResults.Add(c.Result);
        }

        private static void CollectGraphics(Transform t, Canvas canvas, bool overlay, Ray ray, Vector2 screen,
            int canvasIndex, ref int depth, List<Candidate> found)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var graphic = t.GetComponent<Graphic>();
            if (graphic && graphic.isActiveAndEnabled)
            {
                depth++;
                if (graphic.raycastTarget && t is RectTransform rt && HitRect(rt, overlay, ray, screen, out float distance)
                    && GroupsLetThrough(t))
                {
                    found.Add(new Candidate
                    {
                        Tier = overlay ? 0 : 1, CanvasIndex = canvasIndex,
                        Result = new RaycastResult
                        {
                            gameObject = t.gameObject, distance = distance, depth = depth, sortingOrder = canvas.sortingOrder
                        }
                    });
                }
            }
            for (int i = 0; i < t.childCount; i++) CollectGraphics(t.GetChild(i), canvas, overlay, ray, screen, canvasIndex, ref depth, found);
        }

        // the rectangle's corners in world space make a parallelogram; overlay: compared in screen pixels
        private static bool HitRect(RectTransform rt, bool overlay, Ray ray, Vector2 screen, out float distance)
        {
            Rect r = rt.rect;
            Vector3 c0 = rt.TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            Vector3 c1 = rt.TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            Vector3 c3 = rt.TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
            distance = 0f;
            Vector3 point;
            if (overlay)
            {
                c0.z = c1.z = c3.z = 0f;
                point = new Vector3(screen.x, screen.y, 0f);
            }
            else
            {
                Vector3 normal = Vector3.Cross(c3 - c0, c1 - c0).normalized;
                float denom = Vector3.Dot(ray.direction, normal);
                if (Mathf.Abs(denom) < 1e-6f) return false;
                distance = Vector3.Dot(c0 - ray.origin, normal) / denom;
                if (distance < 0f) return false;
                point = ray.origin + ray.direction * distance;
            }
            Vector3 e1 = c1 - c0, e2 = c3 - c0, d = point - c0;
            float a = Vector3.Dot(e1, e1), b = Vector3.Dot(e1, e2), c = Vector3.Dot(e2, e2);
            float det = a * c - b * b;
            if (Mathf.Abs(det) < 1e-12f) return false;
            float d1 = Vector3.Dot(d, e1), d2 = Vector3.Dot(d, e2);
            float u = (c * d1 - b * d2) / det, v = (a * d2 - b * d1) / det;
            return u >= 0f && u <= 1f && v >= 0f && v <= 1f;
        }

        // a CanvasGroup with blocksRaycasts false on the graphic or above it (up to one that ignores its parents) hides it
        private static bool GroupsLetThrough(Transform t)
        {
            for (; t; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (!group || !group.enabled) continue;
                if (!group.blocksRaycasts) return false;
                if (group.ignoreParentGroups) return true;
            }
            return true;
        }
    }
}
