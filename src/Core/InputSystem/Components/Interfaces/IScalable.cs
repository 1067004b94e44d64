using System;
using DG.Tweening;
using UnityEngine;

namespace ValroBex.Core.InputSystem.Components.Interfaces
{
    /// <summary>
    /// Refers to an object that can have its scale modified and animated
    /// </summary>
    public interface IScalable : IPositionable
    {
        Vector3 OriginalScale { get; set; }
        Vector3 ScaleLocal    { get; set; }

        /// <summary>
        /// Returns the tween so callers can chain or stop it; a null callback is allowed.
        /// </summary>
        Tween ScaleAnimation(Vector3 targetScale, float duration, Action completionCallback = null);

        void StopScaleAnimation();
    }
}
