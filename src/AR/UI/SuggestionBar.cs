/*
 * Drives an expandable bar of speech-bubble buttons that show suggested outputs and play their
 * audio when clicked. Assigning Suggestions marks each bubble valid or not, records which
 * suggestion it stands for, and slides the valid ones in one after another. Show and Hide rebuild
 * paused DOTween sequences that resize the bar, flip the toggle button's background and resize a
 * spacer, fading bubbles in or out at staggered times. SwitchState flips the collapsed flag and
 * picks one of them. AwakeComponent creates the audio player and StartComponent builds the tweens,
 * wires the clicks and parks the bubbles to the left, so Show, Hide and SwitchState expect
 * StartComponent to have run.
 */
using System;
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
using ValroBex.Core.InputSystem.Components.Interfaces;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;
using ValroBex.Core.Factory;
using ValroBex.Core.Models.Output;
using ValroBex.AR.UI;

namespace ValroBex.AR.UI
{
    public class SuggestionBar : UIView
    {
        #region Members

        public UIButton ButtonShowSuggestionUI;
        public LayoutElement EmptyLayoutElement;
        public List<SpeechBubble> SuggestionButtons;
        public UIView SuggestionUI;

        /// <summary>
        /// Base duration in seconds for the bar resize tweens and the bubble fades started by Show
        /// and Hide; the staggered offsets below are multiples of it.
        /// </summary>
        [SerializeField]
        private float _animationDuration = 0.5f;

        /// <summary>
        /// Kept paused and alive after completion so SwitchState can pause them and Show and Hide
        /// can kill and replace them.
        /// </summary>
        private Sequence _sequenceExpand;
        private Sequence _sequenceCollapse;

        private List<OutputData> _suggestions;
        /// <summary>
        /// Starts true so the first SwitchState expands the bar; Show and Hide set it again after
        /// starting their sequences.
        /// </summary>
        private bool _isCollapsed = true;

        private EAudioSource _audioSource;
        private AudioPlayer _audioPlayer;

        /// <summary>
        /// Maps each bubble to the index of the suggestion it shows, or -1 when it has none;
        /// rebuilt on every Suggestions assignment and read on click.
        /// </summary>
        private Dictionary<SpeechBubble, int> _suggestionIndexByBubble = new Dictionary<SpeechBubble, int>();
        #endregion

        #region Properties

        public List<OutputData> Suggestions
        {
            get
            {
                return _suggestions;
            }
            set
            {
                _suggestions = value;
                _suggestionIndexByBubble.Clear();
                // A bubble is valid only if a suggestion exists at its index and that suggestion
                // has at least one entry. For example, with three bubbles and two suggestions,
                // bubble 2 is invalid and maps to -1. Valid bubbles display the first entry of
                // their suggestion.
                for (int i = 0; i < SuggestionButtons.Count; i++)
                {
                    SuggestionButtons[i].IsValid = i < value.Count && value[i].Count > 0;
                    _suggestionIndexByBubble[SuggestionButtons[i]] = SuggestionButtons[i].IsValid ? i : -1;
                    if (SuggestionButtons[i].IsValid) SuggestionButtons[i].Show(value[i][0], false);
                }
                // The chain starts at bubble 0 and stops at the first invalid bubble, so a later
                // valid bubble is not slid in if an earlier one is invalid.
                ShowSuggestionAnimated(0);
            }
        }

        #endregion

        #region Unity API

        protected override void AwakeComponent(bool isEditorMode)
        {
            base.AwakeComponent(isEditorMode);

            if (isEditorMode)
                return;
            
            // Audio is set up only at runtime; in editor mode _audioPlayer stays null, which
            // StopAudio tolerates.
            _audioSource = gameObject.AddComponent<EAudioSource>();
            _audioPlayer = new AudioPlayer(_audioSource);
        }

        protected override void StartComponent(bool isEditorMode)
        {
            base.StartComponent(isEditorMode);

            if (isEditorMode)
                return;
            
            _sequenceExpand = CreateExpandTween();
            _sequenceCollapse = CreateCollapseTween();
            ButtonShowSuggestionUI.OnClickInteractable.AddListener(button => SwitchState());
            
            foreach (var suggestionBubble in SuggestionButtons)
            {
                suggestionBubble.OnClickInteractable.AddListener(HandleSpeechBubbleClick);
            }

            // Places every bubble off to the left so ShowSuggestionAnimated can slide it into
            // view.
            MoveSuggestionOutside();
        }

        #endregion

        #region Public API

        public void SwitchState()
        {
            // The flag is flipped first so the branch below runs for the new state; both sequences
            // are paused so the one not being replayed stops animating.
            _isCollapsed = !_isCollapsed;

            _sequenceExpand.Pause();
            _sequenceCollapse.Pause();
            
            if (!_isCollapsed)
            {
                Show(false);
            }
            else
            {
                Hide();
            }
        }

        public void Show(bool withSuggestions, Action completionCallback = null)
        {
            // A fresh sequence is built on each call because the bubble fade-ins are inserted into
            // it below; Kill stops the old one first.
            _sequenceExpand.Kill();
            _sequenceExpand = CreateExpandTween();

            // Runs only once SuggestionUI is fully opaque, either at once or when its fade-in
            // finishes.
            var onCompleteCallback = new Action(() =>
            {
                if (withSuggestions)
                {
                    // With suggestions, the bubbles are left as they are and the caller's callback
                    // fires when the expand finishes; completionCallback is not invoked in the
                    // other branch.
                    _sequenceExpand.onComplete = () =>
                    {
                        completionCallback?.Invoke();
                    };
                }
                else
                {
                    for (int i = 0; i < SuggestionButtons.Count; i++)
                    {
                        var suggestionButton = SuggestionButtons[i];
                        
                        if (!suggestionButton.IsValid)
                            continue;

                        // Valid bubbles fade in at 0.8 × duration × (i + 1). With the default 0.5
                        // s that is 0.4 s, 0.8 s and 1.2 s for bubbles 0, 1 and 2. An invalid
                        // bubble leaves a gap because i is not renumbered.
                        _sequenceExpand.Insert(_animationDuration * 0.8f * (i + 1), suggestionButton.FadeInAnimation(_animationDuration));
                    }
                }
                
                _sequenceExpand.Play();
                _isCollapsed = false;
            });
            
            // The comparison with 1 is exact, so a partly faded panel is faded in first and the
            // expand waits for it.
            if (SuggestionUI.Alpha != 1)
            {
                SuggestionUI.FadeInAnimation(_animationDuration, onCompleteCallback);
                return;
            }

            onCompleteCallback();
        }

        public void Hide()
        {
            _sequenceCollapse.Kill();
            _sequenceCollapse = CreateCollapseTween();

            for (int i = 0; i < SuggestionButtons.Count; i++)
            {
                var suggestionButton = SuggestionButtons[i];
                
                if (!suggestionButton.IsValid)
                    continue;

                // Bubbles start fading out at 0.1 s steps while the bar's collapse tweens wait
                // until 0.8 × duration, which is 0.4 s by default. With three bubbles, the fades
                // begin at 0.1, 0.2 and 0.3 s, before the bar shrinks.
                _sequenceCollapse.Insert(0.1f * (i + 1), suggestionButton.FadeOutAnimation(_animationDuration));
            }

            _sequenceCollapse.Play();
            _isCollapsed = true;
        }

        public void StopAudio()
        {
            // Null-conditional because the player exists only after a runtime AwakeComponent.
            _audioPlayer?.Stop();
        }

        #endregion

        #region Implementation
        
        private Sequence CreateExpandTween()
        {
            Sequence sequence = DOTween.Sequence();
            // Expanded state: size delta (0, 1140), toggle background at scale Y 1 and spacer min
            // height 50, all joined so they run together from time 0.
            sequence.Join(RectTransform.DOSizeDelta(new Vector2(0f, 1140f), _animationDuration));
            sequence.Join(ButtonShowSuggestionUI.BackgroundImage.Transform.DOScaleY(1f, _animationDuration));
            sequence.Join(EmptyLayoutElement.DOMinSize(new Vector2(EmptyLayoutElement.minWidth, 50f), _animationDuration));
            // Created paused and kept alive after completion, so the caller decides when to play
            // it and can pause or kill it later.
            sequence.Pause();
            sequence.SetAutoKill(false);
            sequence.SetEase(Ease.InOutSine);

            return sequence;
        }
        
        private Sequence CreateCollapseTween()
        {
            Sequence sequence = DOTween.Sequence();
            // Collapsed state: height 660, background flipped to scale Y -1 and spacer min height
            // 200, all delayed by 0.8 × duration so Hide's bubble fades run first.
            sequence.Insert(_animationDuration * 0.8f, RectTransform.DOSizeDelta(new Vector2(0f, 660f), _animationDuration));
            sequence.Insert(_animationDuration * 0.8f, ButtonShowSuggestionUI.BackgroundImage.Transform.DOScaleY(-1f, _animationDuration));
            sequence.Insert(_animationDuration * 0.8f, EmptyLayoutElement.DOMinSize(new Vector2(EmptyLayoutElement.minWidth, 200f), _animationDuration));
            sequence.Pause();
            sequence.SetAutoKill(false);
            sequence.SetEase(Ease.InOutSine);

            return sequence;
        }

        private void ShowSuggestionAnimated(int index)
        {
            // Recursion ends past the last bubble or at the first invalid one.
            if (index >= SuggestionButtons.Count)
                return;

            var suggestionButton = SuggestionButtons[index];
            
            if (!suggestionButton.IsValid)
                return;

            Sequence sequence = DOTween.Sequence();
            // The target x is half the bubble's width. MoveSuggestionOutside set it to minus half
            // the width minus the left padding, so with width 400 and padding 20 the bubble slides
            // from -220 to 200 over 0.6 s.
            var width = suggestionButton.RectTransform.rect.width / 2f;

            Tween oneBubbleShow = DOTween.To(() => suggestionButton.RectTransform.anchoredPosition.x, x =>
            {
                var position = suggestionButton.RectTransform.anchoredPosition;
                position.x = x;
                suggestionButton.RectTransform.anchoredPosition = position;
            }, width, 0.6f);
            
            Tween alpha = suggestionButton.FadeInAnimation(0.6f);
            
            sequence.Join(oneBubbleShow);
            sequence.Join(alpha);
            // Each bubble's slide and fade run together, and the next bubble starts only when they
            // finish, so the bubbles enter one by one.
            sequence.onComplete = () =>
            {
                index++;
                
                ShowSuggestionAnimated(index);
            };
        }

        public void HideSuggestions()
        {
            // Fades every bubble over a fixed 0.5 s, valid or not, without touching the bar size
            // or _isCollapsed.
            SuggestionButtons.ForEach(bubble => { bubble.FadeOutAnimation(0.5f); });
        }

        private void MoveSuggestionOutside()
        {
            SuggestionButtons.ForEach(bubble =>
            {
                var position = bubble.RectTransform.anchoredPosition;
                // Reads the left padding from the VerticalLayoutGroup on the bubble's grandparent,
                // so that object must carry one.
                var padding = bubble.Transform.parent.parent.GetComponent<VerticalLayoutGroup>().padding;
                position.x = -bubble.RectTransform.rect.width / 2f - padding.left;
                bubble.RectTransform.anchoredPosition = position;
            });
        }
        
        private void HandleSpeechBubbleClick(IInteractable button)
        {
            // The map is filled by the Suggestions setter; -1 marks a bubble with no suggestion,
            // and its clicks are ignored.
            var index = _suggestionIndexByBubble[button as SpeechBubble];
            if (index >= 0)
            {
                var outputData = _suggestions[index];
                // The whole suggestion is handed to the audio player, not only the first entry
                // shown in the bubble.
                _audioPlayer.Play(outputData);
            }
        }

        #endregion
    }
}
