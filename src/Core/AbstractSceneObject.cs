using System;
using ValroBex.Core.InputSystem.Components.Interfaces;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ValroBex.Core
{
    /// <summary>
    /// Base class of every object placed in a scene (UI views, world objects, cursors, controllers):
    /// gives access to its transform, positions and an animated scale.
    /// </summary>
    public abstract class AbstractSceneObject : BaseMonoBehaviour, IScalable
    {
        #region FIELDS

        private Tween _tweenScale;

        #endregion

        #region PROPERTIES

        public Transform Transform => transform;

        public Vector3 PositionWorld
        {
            get => Transform.position;
            set => Transform.position = value;
        }

        public Vector3 PositionLocal
        {
            get => Transform.localPosition;
            set => Transform.localPosition = value;
        }

        public Vector3 PositionScreen => Camera.main.WorldToScreenPoint(PositionWorld);

        public Vector3 ScaleLocal
        {
            get => Transform.localScale;
            set => Transform.localScale = value;
        }

        [ReadOnly, HideInEditorMode]
        public Vector3 OriginalScale { get; set; }

        #endregion

        #region AWAKE-SETUP METHODS

        protected override void AwakeComponent()
        {
            base.AwakeComponent();

            // Keep the scale the object had at awake, animations come back to it.
            OriginalScale = ScaleLocal;
        }

        #endregion

        #region PUBLIC METHODS

        public Tween ScaleAnimation(Vector3 targetScale, float duration, Action completionCallback = null)
        {
            StopScaleAnimation();

            var startScale = ScaleLocal;
            _tweenScale = DOTween.To(() => 0f, progress => ScaleLocal = startScale + (targetScale - startScale) * progress, 1f, duration);
            _tweenScale.OnComplete(() =>
            {
                ScaleLocal = targetScale;
                completionCallback?.Invoke();
            });

            return _tweenScale;
        }

        public void StopScaleAnimation()
        {
            if (_tweenScale != null)
            {
                _tweenScale.Kill(false);
                _tweenScale = null;
            }
        }

        #endregion
    }
}
