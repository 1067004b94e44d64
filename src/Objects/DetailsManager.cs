/*
 * Runs a discovery game over the detail items of one spawned object. Start fills each item's
 * target and mother labels, from the item's text or from the database, and hooks the audio
 * callbacks. ShowImageSprites reveals the indicators and tooltip, points a halo at the nearest
 * undiscovered item and starts a periodic check that calls Interact while no pause is pending.
 * HideDetails undoes this. Interact freezes the object's own animations near any item and shows
 * the item hit by a centre-screen ray within 1 unit. The first playback of an item's clip marks it
 * discovered.
 */
using System;
using System.Collections.Generic;
using ValroBex.Core;
using ValroBex.Core.Audio;
using ValroBex.Core.Factory;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.WorldObjects;
using ValroBex.Core.InputSystem.InputModule;
using ValroBex.Core.Localization;
using ValroBex.Core.SceneManager;
using ValroBex.Foundation;
using ValroBex.InputSystem.Components.WorldObjects.AR;
using ValroBex.BelviFen.UI;
using ValroBex.SpawnObjects;
using ValroBex.SpeechSynthesizing;
using ValroBex.UI;
using ValroBex.VoiceRecorder;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using TimingHandler = ValroBex.Core.TimingHandler;
using MutiLanguage = ValroBex.Core.MutiLanguage;

namespace ValroBex.Objects
{
    public class DetailsManager : ValroBex.Core.InputSystem.Components.WorldObjects.SceneObject
    {
        public EAudioSource AudioSource;
        public DetailsItem[] DetailsItems;

        /// <summary>
        /// Delay before Interact may show another item, applied through _sholdShowAnotherDetail.
        /// </summary>
        private float _timeBetweenDetailsDisplays = 2f;
        private bool _sholdShowAnotherDetail = true;
        private UITooltipView _topTooltipView;
        private HaloController _haloController;
        private DetailsItem _currentItem;
        private Camera _mainCamera;
        private Animator _animator;
        private SpawnObject _spawnObject;
        private SolarSystemTap _solarSystemTap;
        private NuanceSpeechSynthesizer _speechSynthesizer;
        /// <summary>
        /// Counts items whose clip has played once; it drives the progress text and the all-found
        /// colour.
        /// </summary>
        private int _numberOfDetailsDiscovered = 0;
        private AudioClip _successAudioClip;
        private TimingHandler _callPeriodically;

        private string _comeCloserString;
        private string _detailsDiscoveredString;

        private void Start()
        {
            _successAudioClip = Instantiate(Resources.Load<AudioClip>("Audio/SuccessAudio"));
            _haloController = Instantiate(Resources.Load<GameObject>("UI/HaloController")).GetComponent<HaloController>();

            _comeCloserString = AutoMonoSingleton<LocalizationManager>.Instance.GetLocalizationForKey("COME_DISCOVER_WORDS");
            _detailsDiscoveredString = AutoMonoSingleton<LocalizationManager>.Instance.GetLocalizationForKey("DISCOVERED_ITEMS");

            //Retrieve target and mother language from database
            for (var i = 0; i < DetailsItems.Length; i++)
            {
                // For these two languages the item's own Text is shown as is. Every other language
                // is looked up using the lower-cased Text.
                if (UserSettingsHelper.TargetLanguage == MutiLanguage.Language.Russian ||
                   UserSettingsHelper.TargetLanguage == MutiLanguage.Language.BritishEnglish)
                {
                    DetailsItems[i].SetTargetLabelText(DetailsItems[i].Text);
                }
                else
                {
                    DetailsItems[i].SetTargetLabelText(GetTextFromDatabase(DetailsItems[i].Text.ToLower(),
                        UserSettingsHelper.TargetLanguage));
                }

                if (UserSettingsHelper.MotherLanguage == MutiLanguage.Language.Russian ||
                   UserSettingsHelper.MotherLanguage == MutiLanguage.Language.BritishEnglish)
                {
                    DetailsItems[i].SetMotherLabelText(DetailsItems[i].Text);
                }
                else
                {
                    DetailsItems[i].SetMotherLabelText(GetTextFromDatabase(DetailsItems[i].Text.ToLower(),
                        UserSettingsHelper.MotherLanguage));
                }

                // Each item calls back here once its label has scaled in, so the current item's
                // clip plays then.
                DetailsItems[i].OnLabelScaledIn = PlaySound;

            }

            // Tapping the object replays the current item's clip if an item has been shown.
            OnClickInteractable.AddListener(item => {
                if (_currentItem != null)
                {
                    AudioSource.Play(_currentItem.AudioClip);
                }
            });

            _mainCamera = Camera.main;

            AudioSource.AudioClipDidPlay += clip =>
            {
                // Any clip other than the success sound counts as hearing the current item. The
                // first time, the item turns green, the success sound plays and the count rises.
                // With 5 items, the third discovery shows (3/5), and the fifth also tints the
                // tooltip background.
                if (clip != _successAudioClip && _currentItem.WasDiscovered == false)
                {
                    _currentItem.IndicatorImage.ColorAnimation(new Color(0.654902f, 0.9490196f, 0.27058825f),1);
                    AudioSource.Play(_successAudioClip);
                    _currentItem.WasDiscovered = true;
                    _numberOfDetailsDiscovered++;

                    _topTooltipView.Label.Text = $"{_detailsDiscoveredString} ({_numberOfDetailsDiscovered}/{DetailsItems.Length})";
                    if (_numberOfDetailsDiscovered == DetailsItems.Length)
                    {
                        _topTooltipView.Background.ColorAnimation(new Color(0, 0.72156864f, 0.12941177f, 0.5f), 0.4f);
                    }
                }
            };

            _animator = GetComponent<Animator>();

            _spawnObject = GetComponent<SpawnObject>();
            _solarSystemTap = GetComponent<SolarSystemTap>();
        }

        public void SetTopTooltip(UITooltipView tooltipView)
        {
            _topTooltipView = tooltipView;
        }

        /// <summary>
        /// Plays the clip of the current item, not of the caller. Interact sets _currentItem before
        /// calling Show, so the two match.
        /// </summary>
        public void PlaySound()
        {
            AudioSource.Play(_currentItem.AudioClip);
        }

        public void ShowImageSprites()
        {
            if (_topTooltipView != null)
            {
                // The background resets to translucent black only while items remain, so after all
                // are found it keeps its green tint.
                if (_numberOfDetailsDiscovered < DetailsItems.Length)
                {
                    _topTooltipView.Background.Color = new Color(0, 0, 0, 0.3f);
                }

                //If the user didn't find any objects, display the come closer text
                if (_numberOfDetailsDiscovered == 0)
                {
                    _topTooltipView.Label.Text = _comeCloserString;
                }

                _topTooltipView.FadeInAnimation(0.2f);
            }

            for (var i = 0; i < DetailsItems.Length; i++)
            {
                DetailsItems[i].IndicatorImage.FadeAnimation(1, 0.4f);
            }

            StartNewHaloAnimation();

            // The handle is kept so HideDetails and DestroyComponent can stop the periodic check.
            // Exceptions thrown by Interact are logged instead of leaving the callback.
            _callPeriodically = TimingHandler.CallPeriodically(0.1f, () =>
            {
                try
                {
                    if (_sholdShowAnotherDetail)
                    {
                        Interact();
                    }
                }
                catch (Exception e)
                {
                    DebugHelper.LogError(e, string.Empty);
                }
            });
        }

        public void HideDetails()
        {
            _topTooltipView?.FadeOutAnimation(0.2f);
            _haloController.StopAnimation();
            _callPeriodically.Dispose();

            for (var i = 0; i < DetailsItems.Length; i++)
            {
                DetailsItems[i].IndicatorImage.FadeAnimation(0, 0.4f);
            }

            _currentItem?.Hide();

            // Leaves the object animating and makes the spawned object interactable again.
            EnableObjectAnimations();
        }

        private void Interact()
        {
            //Pause object animations when close to details
            var minDistance = GetMinDistanceToDetailItems();
            // GetMinDistanceToDetailItems returns a squared distance, and since 1 squared is 1
            // this still means within 1 unit.
            if (minDistance < 1)
            {
                DisableObjectAnimations();
            }
            else
            {
                EnableObjectAnimations();
            }

            #region Improvised Rays 
            // Viewport point (0.5, 0.5) is the screen centre, so only what the camera points at is
            // tested.
            var ray = _mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            Debug.DrawRay(ray.origin, ray.direction);

            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                // Distance is measured to the hit object's transform origin, not to the hit point.
                if (Vector3.Distance(_mainCamera.transform.position, hit.transform.position) < 1)
                {
                    var item = hit.transform.gameObject.GetComponent<DetailsItem>();
                    if (item == null)
                    {
                        return;
                    }

                    // Switching items hides the previous label. Hitting the same item again only
                    // calls Show, which does nothing while it is already visible.
                    if (_currentItem != null && item.transform != _currentItem.transform)
                    {
                        _currentItem?.Hide();
                    }

                    _currentItem = item;

                    _currentItem.Show();

                    
                    // Blocks further checks for _timeBetweenDetailsDisplays so the shown label is
                    // not replaced straight away.
                    _sholdShowAnotherDetail = false;
                    TimingHandler.CallDelayed(_timeBetweenDetailsDisplays, () =>
                    {
                        _sholdShowAnotherDetail = true;
                    });

                    // The halo is parented to an item's indicator image, so its grandparent is the
                    // item when the image is a direct child. In that case the halo moves on,
                    // because GetClosestUndiscoveredItem skips the current item.
                    if (_haloController.transform.parent.parent == _currentItem.transform)
                    {
                        StartNewHaloAnimation();
                    }
                }
                else
                {
                    _currentItem?.Hide();
                }
            }
            else
            {
                _currentItem?.Hide();
            }
            #endregion
        }

        private float GetMinDistanceToDetailItems()
        {
            var minDistance = float.MaxValue;

            for (var i = 0; i < DetailsItems.Length; i++)
            {
                // The value kept is squared, and float.MaxValue is returned when there are no
                // items.
                var distance = (DetailsItems[i].transform.position - _mainCamera.transform.position).sqrMagnitude;
                if (distance < minDistance)
                {
                    minDistance = distance;
                }
            }

            return minDistance;
        }

        private DetailsItem GetClosestUndiscoveredItem()
        {
            DetailsItem closestItem = null;
            var minDistance = float.MaxValue;

            for (var i = 0; i < DetailsItems.Length; i++)
            {
                var distance = (DetailsItems[i].transform.position - _mainCamera.transform.position).sqrMagnitude;
                // Skips found items and the current one. Null comes back when none remain, and
                // then no halo is started.
                if (DetailsItems[i].WasDiscovered == false)
                {
                    //It's the item we are currently watching, display next one!
                    if (_currentItem != null && DetailsItems[i].transform == _currentItem.transform)
                    {
                        continue;
                    }

                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        closestItem = DetailsItems[i];
                    }
                }
            }

            return closestItem;
        }

        private void StartNewHaloAnimation()
        {
            _haloController?.StopAnimation();

            var item = GetClosestUndiscoveredItem();
            if (item != null)
            {
                _haloController.gameObject.transform.SetParent(item.IndicatorImage.gameObject.transform, false);
                _haloController.transform.localPosition = Vector3.zero;

                _haloController?.StartAnimationsPeriodically(6f);
            }
        }

        /// <summary>
        /// Swaps interactability between the spawned object and this manager. While animating, taps
        /// go to the spawned object; while paused near items, they go to this manager, whose click
        /// listener replays the clip.
        /// </summary>
        private void EnableObjectAnimations()
        {
            if (_animator != null)
            {
                _animator.enabled = true;
            }

            // Rotation is resumed or paused only when the object has a nonzero rotation speed.
            if (_spawnObject.RotationSpeed != 0)
            {
                _spawnObject.ResumeRotation();
            }

            if (_solarSystemTap != null)
            {
                _solarSystemTap.ResumeOrbitingAnimations();
            }

            _spawnObject.IsInteractable = true;
            IsInteractable = false;
        }

        private void DisableObjectAnimations()
        {
            if (_animator != null)
            {
                _animator.enabled = false;
            }

            if (_spawnObject.RotationSpeed != 0)
            {
                _spawnObject.PauseRotation();
            }

            if (_solarSystemTap != null)
            {
                _solarSystemTap.PauseOrbitingAnimations();
            }

            _spawnObject.IsInteractable = false;

            IsInteractable = true;
        }

        private string GetTextFromDatabase(string partName, MutiLanguage.Language language)
        {
            // The language tag and part name are bound as @tag and @name. GetText returns the
            // first column of the last matching word, or empty when nothing matches.
            return DBManager.LazyInstance.Value.GetText("SELECT text FROM words WHERE language_id = (Select id From languages Where tag = @tag) " +
                                                "AND part_id = (SELECT id From parts Where name = @name)",
                                                new Dictionary<string, object>
                                                {
                                                    { "@tag", MutiLanguage.LanguageExtension.GetTagName(language, true) },
                                                    { "@name", partName }
                                                });
        }

        protected override void DestroyComponent()
        {
            base.DestroyComponent();

            DebugHelper.Log("Destroy component called on Details Manager");

            try
            {
                // There is nothing to stop if ShowImageSprites never ran.
                if (_callPeriodically == null)
                {
                    return;
                }
                _callPeriodically.Dispose();
            }
            catch (Exception e)
            {

            }

        }
    }
}
