using System;
using DG.Tweening;

namespace ValroBex.Core.InputSystem.Components.Interfaces.UI
{
    /// <summary>
    /// Refers to an object that has an alpha channel and can show or hide it with an animation
    /// </summary>
    public interface IFadable
    {
        float OriginalAlpha { get; set; }
        float Alpha         { get; set; }
        
        /// <summary>
        /// True while a fade tween is running.
        /// </summary>
        bool  IsFading {get;}
        
        Tween FadeAnimation(float alpha, float duration, Action completionCallback = null);
        /// <summary>
        /// Fade in and fade out take no target alpha, only a duration.
        /// </summary>
        Tween FadeInAnimation(float duration, Action completionCallback = null);
        Tween FadeOutAnimation(float duration, Action completionCallback = null);
    }
}
