// The host's stand-in for the phone's screen: prints what the scene shows as `screen:` lines (texts that change,
// views that appear or go), since nothing is rendered.
using System;
using System.Collections.Generic;
using UnityEngine;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;

namespace Player
{
    public static class Display
    {
        private static readonly Dictionary<Component, string> Shown = new Dictionary<Component, string>();

        public static void Print()
        {
            foreach (UIView view in UnityEngine.Object.FindObjectsOfType(typeof(UIView)))
            {
                if (view is UIImage || view is UIButton && !(view is ValroBex.AR.UI.SpeechBubble)) continue;
                var visible = true;
                for (var parent = view.transform; parent; parent = parent.parent)
                {
                    visible &= (!parent.GetComponent<CanvasGroup>() || parent.GetComponent<CanvasGroup>().alpha > 0.5f) && parent.localScale != Vector3.zero;
                }
                var state = view is UILabel label ? (visible ? label.Text ?? string.Empty : string.Empty) : visible ? "shown" : "hidden";
                Shown.TryGetValue(view, out var last);
                if (state == (last ?? (view is UILabel ? string.Empty : "hidden"))) continue;
                Console.WriteLine(view is UILabel ? $"screen: {view.transform.parent.name}/{view.name} \"{state}\"" : $"screen: {view.name} {state}");
                Shown[view] = state;
            }
        }
    }
}
