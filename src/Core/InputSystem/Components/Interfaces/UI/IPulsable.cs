using DG.Tweening;
using UnityEngine;

namespace ValroBex.Core.InputSystem.Components.Interfaces.UI
{
    /// <summary>
    /// Refers to an object that can begin and finish a pulse animation
    /// </summary>
    public interface IPulsable : IScalable
    {
        /// <summary>
        /// Starts a sequence of scale animations with flexible configurations
        /// </summary>
        /// <param name="scaleFactor">The scale of the animation (to)</param>
        /// <param name="duration">Each of the animation in seconds</param>
        /// <param name="blockTimes">How many times it should animate (scale+revert = 2 blockTimes)</param>
        /// <param name="loopTimes">How many times it will loop</param>
        /// <param name="loopCallInterval">How much time it is going to wait between the loop pulses</param>
        void PulseAnimationStart(float scaleFactor, float duration = 0.5f, int blockTimes = 3, int loopTimes = 5, float loopCallInterval = 2f);

        /// <summary>
        /// Ends a pulse started by PulseAnimationStart. With its defaults each loop runs three 0.5
        /// s steps (1.5 s), five loops, 2 s apart.
        /// </summary>
        void PulseAnimationStop();
    }
}
