/*
 * Animates a set of child dot images that bounce up and down in an endless loop. AwakeComponent
 * collects the images, builds one paused looping DOTween sequence from their starting heights and
 * hides the view. PlayAnimation and StopAnimation then fade the view in or out, switch whether it
 * takes layout space, and play or pause that sequence. ChangeColor recolors the dots until the
 * next PlayAnimation resets them.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;
using Newtonsoft.Json;
using Sirenix.OdinInspector;

using ValroBex.Core;
using ValroBex.Core.Audio;
using ValroBex.Core.InputSystem.Components;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;
using ValroBex.Core.Factory;
using ValroBex.Core.Models.Output;
using ValroBex.AR.UI;

namespace ValroBex.AR.UI
{
    public sealed class ThinkingDotsController : UIView
    {
        #region Members
        
        protected const string EDITOR_THINKING_DOTS_CONTROLLER_GROUP_NAME =
            nameof(ThinkingDotsController);
        
        private LayoutElement _layoutElement;
        private List<UIImage> _thinkingDots;
        private Sequence _sequenceDots;

        /// <summary>
        /// Upward offset in local units that each dot rises by, added to its starting Y.
        /// </summary>
        [FoldoutGroup(EDITOR_THINKING_DOTS_CONTROLLER_GROUP_NAME)]
        [SerializeField]
        private float FinalPosition = 60f;
        
        /// <summary>
        /// Length of one bounce pass, split among the dots in AwakeComponent.
        /// </summary>
        [FoldoutGroup(EDITOR_THINKING_DOTS_CONTROLLER_GROUP_NAME)]
        [SerializeField]
        private float AnimationDuration = 1.5f;
        
        #endregion

        #region Properties

        [HideInInspector]
        public bool IgnoreLayout
        {
            get
            {
                // Uses the LayoutElement fetched in a runtime AwakeComponent, so that must have
                // run first.
                return _layoutElement.ignoreLayout;
            }

            set
            {
                _layoutElement.ignoreLayout = value;
            }
        }

        #endregion

        #region Unity API

        protected override void AwakeComponent(bool isEditorMode)
        {
            base.AwakeComponent(isEditorMode);

            if (isEditorMode)
                return;
            
            _layoutElement = GetComponent<LayoutElement>();
            _thinkingDots = GetComponentsInChildren<UIImage>().ToList();

            // With 1.5 s and three dots, each rise or fall takes 0.5 s and each dot starts about
            // 0.167 s after the previous one. The last dot lands at about 1.333 s, which ends one
            // loop.
            var duration = AnimationDuration / _thinkingDots.Count;
            var delay = duration / _thinkingDots.Count;
            
            _sequenceDots = DOTween.Sequence();

            for (int i = 0; i < _thinkingDots.Count; i++)
            {
                var thinkingDot = _thinkingDots[i];
                // The rest height is captured here, so each dot returns to where it sat at Awake.
                var normalY = thinkingDot.Transform.localPosition.y;
                var newY = normalY + FinalPosition;
                _sequenceDots.Insert(i * delay, thinkingDot.Transform.DOLocalMoveY(newY, duration));
                _sequenceDots.Insert(i * delay + duration, thinkingDot.Transform.DOLocalMoveY(normalY, duration));
            }

            _sequenceDots.SetAutoKill(false);
            // -1 loops forever; the sequence stays paused until PlayAnimation and is kept alive so
            // it can resume.
            _sequenceDots.SetLoops(-1);
            _sequenceDots.SetEase(Ease.Linear);
            _sequenceDots.Pause();

            // Starts invisible; PlayAnimation fades it back to OriginalAlpha.
            Alpha = 0f;
        }

        [Button("Play")]
        public void PlayAnimation()
        {
            for (int i = 0; i < _thinkingDots.Count; i++)
            {
                // Resets the dots to the play color, undoing any ChangeColor.
                _thinkingDots[i].Color = new Color(1f, 0.333f, 0f);
            }
            
            IgnoreLayout = false;
            
            FadeAnimation(OriginalAlpha, 0.2f);
            _sequenceDots.Play();
        }

        [Button("Stop")]
        public void StopAnimation()
        {
            IgnoreLayout = true;
            
            // Layout space is released at once, but the dots keep bouncing during the 0.2 s fade
            // and pause only when it completes.
            FadeOutAnimation(0.2f, () =>
            {
                _sequenceDots.Pause();
            });
        }

        public void ChangeColor()
        {
            for (int i = 0; i < _thinkingDots.Count; i++)
            {
                _thinkingDots[i].Color = new Color(0f, 0.61960787f, 0.6509804f);
            }
        }

        #endregion
    }
}
