using System;
using DG.Tweening;
using UnityEngine;

namespace ValroBex.Core.InputSystem.Components.Interfaces.UI
{
    /// <summary>
    /// Refers to an object that can change its color and reset it after an interaction
    /// </summary>
    public interface IColorable
    {
        /// <summary>
        /// Holds the color to restore once an interaction ends.
        /// </summary>
        Color  OriginalColor { get; set; }
        /// <summary>
        /// Color is the live value and is changed directly or through ColorAnimation.
        /// </summary>
        Color  Color         { get; set; }
    
        /// <summary>
        /// Animates the color towards the target color
        /// </summary>
        /// <param name="duration">Sets the color animation duration</param>
        Tween ColorAnimation(Color targetColor, float duration, Action completionCallback = null);
    }
}
