using System;
using ValroBex.Core;
using DG.Tweening;
using UnityEngine;
using DebugHelper = ValroBex.Foundation.DebugHelper;

namespace ValroBex.AR.Effects
{
    /// <summary>
    /// The effect a character appears (or changes clothes) in: it grows until it hides the character
    /// (max point, when the character can be swapped) and then shrinks away (min point).
    /// </summary>
    public class SpawnEffect : BaseMonoBehaviour
    {
        [SerializeField]
        private float _duration = 3f;

        private Vector3 _originalScale;
        private Tween _tweenEffect;

        public event Action OnMaxPointReached;
        public event Action OnMinPointReached;

        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            _originalScale = transform.localScale;
        }

        public void PlayEffect()
        {
            DebugHelper.Log("Playing spawn effect.", "Effects");

            _tweenEffect?.Kill(false);
            _tweenEffect = DOTween.To(() => 0f, SetProgress, 1f, _duration / 2f);
            _tweenEffect.OnComplete(() =>
            {
                OnMaxPointReached?.Invoke();

                _tweenEffect = DOTween.To(() => 1f, SetProgress, 0f, _duration / 2f);
                _tweenEffect.OnComplete(() => OnMinPointReached?.Invoke());
            });
        }

        private void SetProgress(float progress)
        {
            transform.localScale = _originalScale * progress;
        }
    }
}
