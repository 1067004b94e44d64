using DG.Tweening;
using UnityEngine;

namespace ValroBex.Core.InputSystem.Components.Interfaces
{
    /// <summary>
    /// Refers to an object that can have its position modified in Local or World coordinates
    /// </summary>
    public interface IPositionable
    {
        Transform Transform { get; }
        Vector3   PositionWorld  { get; set; }
        Vector3   PositionLocal  { get; set; }
        /// <summary>
        /// Screen position has no setter; only world and local positions are assignable.
        /// </summary>
        Vector3   PositionScreen { get; }
    }
}
