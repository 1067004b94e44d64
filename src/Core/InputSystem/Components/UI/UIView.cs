/*
 * Wraps a CanvasGroup to control a UI element's alpha and raycast blocking, and offers fade tweens
 * plus a hide-and-restore pair that remembers the alpha before hiding. Unity lifecycle calls are
 * split into overloads that take an isEditorMode flag derived from Application.isPlaying, and
 * subclasses override those overloads. One fade tween is tracked at a time: starting a fade kills
 * the previous one, and hiding first completes a running one.
 */
using System;
using ValroBex.Core.InputSystem.Components.Interfaces.UI;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ValroBex.Core.InputSystem.Components.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    [ExecuteInEditMode]
    public class UIView : AbstractSceneObject, IFadable
    {
        #region CONSTANTS

        protected const string EDITOR_ABSTRACT_UISCENE_GROUP_NAME = "UISceneObject";

        #endregion
        
        #region FIELDS

        /// <summary>
        /// Lazy, so GetComponent is not called from the constructor, where Unity does not allow it.
        /// The component is fetched on first access instead.
        /// </summary>
        private readonly Lazy<CanvasGroup> _lazyCanvasGroup;
        private Tween _tweenFade;
        
        private TimingHandler TimingHandlerPulse;

        /// <summary>
        /// Alpha captured by HideAndStoreAlphaValue and reapplied by RestoreAlfaValue. It stays 0
        /// until the first hide.
        /// </summary>
        private float _initialAlphaValue;

        #endregion

        #region PROPERTIES
        public RectTransform RectTransform => Transform as RectTransform;
        
        [FoldoutGroup(EDITOR_ABSTRACT_UISCENE_GROUP_NAME), ShowInInspector]
        public virtual float Alpha
        {
            get => _canvasGroup.alpha;
            set
            {
                _canvasGroup.alpha = value;
                // Any nonzero alpha makes the element block raycasts, and zero lets them pass
                // through. For example, Alpha = 0.2 enables clicks.
                RaycastTarget  = Math.Abs(value) != 0;
            }
        }

        [FoldoutGroup(EDITOR_ABSTRACT_UISCENE_GROUP_NAME), ShowInInspector]
        public bool RaycastTarget
        {
            get => _canvasGroup.blocksRaycasts;
            set => _canvasGroup.blocksRaycasts = value;
        }

        public bool IsFading => _tweenFade != null && _tweenFade.IsPlaying();

        protected CanvasGroup _canvasGroup => _lazyCanvasGroup.Value;
        
        [Title("Original Values at Awake")]
        [FoldoutGroup(EDITOR_ABSTRACT_UISCENE_GROUP_NAME), ShowInInspector]
        [ReadOnly]
        [HideInEditorMode]
        public float OriginalAlpha { get; set; }

        #endregion
        
        #region CONSTRUCTORS
        protected UIView()
        {
            _lazyCanvasGroup = new Lazy<CanvasGroup>(GetComponent<CanvasGroup>);
        }
        #endregion

        #region INTERNAL METHODS
        
        protected override void AwakeComponent()
        {
            base.AwakeComponent();

            var isEditorMode = !Application.isPlaying;
            if(!isEditorMode)
                //..Save original values at awake if in runtime, else edit-mode can change them..
                OriginalAlpha = Alpha;
            
            // The isEditorMode overload runs after OriginalAlpha is set, so subclass Awake code
            // can already read it.
            AwakeComponent(isEditorMode);
        }

        protected override void StartComponent()
        {
            base.StartComponent();
            
            bool isEditorMode = !Application.isPlaying;

            StartComponent(isEditorMode);
        }
        
        protected override void DestroyComponent()
        {
            base.DestroyComponent();
            
            var isEditorMode = !Application.isPlaying;
            
            DestroyComponent(isEditorMode);
        }

        protected virtual void AwakeComponent(bool isEditorMode)
        {
        }

        protected virtual void StartComponent(bool isEditorMode)
        {
        }

        protected virtual void DestroyComponent(bool isEditorMode)
        {
        }
        #endregion

        #region PUBLIC METHODS

        public void HideAndStoreAlphaValue(float fadeOutDuration = 0f, Action completionCallback = null)
        {
            // A running fade is forced to its end value first, so the stored alpha is that fade's
            // target rather than a mid-tween value.
            if (_tweenFade != null && _tweenFade.IsPlaying())
                _tweenFade.Complete();
            
            _initialAlphaValue = Alpha;

            // Durations with a magnitude under 0.01 s skip the tween: alpha is set and the
            // callback is invoked at once.
            if (Math.Abs(fadeOutDuration) < 0.01)
            {
                Alpha = 0;
                completionCallback?.Invoke();
            }
            else
                FadeOutAnimation(fadeOutDuration, completionCallback);
        }
        
        public void RestoreAlfaValue(float fadeDuration = 0f, Action completionCallback = null)
        {
            if (Math.Abs(fadeDuration) < 0.01)
            {
                Alpha = _initialAlphaValue;
                completionCallback?.Invoke();
            }
            else
                FadeAnimation(_initialAlphaValue, fadeDuration, completionCallback);
        }
        
        public virtual Tween FadeAnimation(float alpha, float duration, Action completionCallback = null)
        {
            // Killing without completing leaves alpha wherever the old tween stopped and drops
            // that tween's completion callback.
            if (_tweenFade != null)
                _tweenFade.Kill(false); // kill, do not complete

            _tweenFade = _canvasGroup.DOFade(alpha, duration);
            _tweenFade.OnComplete(() =>
            {
                // Setting Alpha through the property on completion also makes RaycastTarget match
                // the final value.
                Alpha = alpha;
                completionCallback?.Invoke();
             });

            return _tweenFade;
        }

        public virtual Tween FadeInAnimation(float duration = 0.3f, Action completionCallback = null)
        {
            FadeAnimation(1, duration, () =>
            {
                RaycastTarget = true; // Change raycast target to clickable when in
                completionCallback?.Invoke();
            });

            // Returns the field, which FadeAnimation has just set to the new tween.
            return _tweenFade;
        }

        public virtual Tween FadeOutAnimation(float duration = 0.3f, Action completionCallback = null)
        {
            RaycastTarget = false; // Change raycast target to not clickable when out

            // Raycasts are already off before the fade starts, so the element stops taking clicks
            // for the whole fade-out.
            FadeAnimation(0, duration, completionCallback);
            return _tweenFade;
        }
        #endregion
    }
}
