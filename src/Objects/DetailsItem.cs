/*
 * Controls one discoverable part of an AR object. On wake it creates a name label as a child at
 * zero scale, and each frame while shown it turns that label toward the main camera. Show and Hide
 * animate the label to 0.7 scale or back to zero, and act only when visibility actually changes.
 * Setting the target text may also request synthesized speech. The resulting clip is kept for
 * playback and destroyed with the item.
 */
using System;
using ValroBex.Core;
using ValroBex.Core.Audio;
using ValroBex.Core.Factory;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.WorldObjects;
using ValroBex.Core.InputSystem.InputModule;
using ValroBex.Core.SceneManager;
using ValroBex.Foundation;
using ValroBex.InputSystem.Components.WorldObjects.AR;
using ValroBex.BelviFen.UI;
using ValroBex.SpawnObjects;
using ValroBex.SpeechSynthesizing;
using ValroBex.UI;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using MutiLanguage = ValroBex.Core.MutiLanguage;

namespace ValroBex.Objects
{
    public class DetailsItem : ValroBex.Core.InputSystem.Components.WorldObjects.SceneObject
    {
        /// <summary>
        /// Base word shown as is for some languages and lower-cased by the manager as the key for
        /// database lookups.
        /// </summary>
        public string Text;
        public UIImage IndicatorImage;

        [HideInInspector]
        public Action OnLabelScaledIn;

        [HideInInspector]
        public bool WasDiscovered = false;

        private Camera _mainCamera;
        private ObjectNameLabel _nameLabelObject;

        [HideInInspector]
        public AudioClip AudioClip;

        private bool _isVisible = false;

        private void Awake()
        {
            IndicatorImage.Alpha = 0;

            _nameLabelObject = Instantiate(Resources.Load<GameObject>("UI/ObjectNameLabel")).GetComponent<ObjectNameLabel>();
            _nameLabelObject.transform.SetParent(transform, false);
            _nameLabelObject.transform.localRotation = Quaternion.identity;
            // Places the label 0.02 units above the item.
            _nameLabelObject.transform.localPosition = new Vector3(0, 0.02f, 0);
            _nameLabelObject.transform.localScale = Vector3.zero;

            _mainCamera = Camera.main;
            _nameLabelObject.IsMotherActive = true;
        }


        private void Update()
        {
            if (_isVisible)
            {
                _nameLabelObject.transform.LookAt(_mainCamera.transform);
            }
        }

        public void Show()
        {
            if (_isVisible == false)
            {
                _isVisible = true;
                // OnLabelScaledIn fires only after the grow animation completes, which lets the
                // manager play the clip once the label is visible.
                _nameLabelObject.ScaleAnimation(new Vector3(0.7f, 0.7f, 0.7f), 1, () =>
                {
                    OnLabelScaledIn?.Invoke();
                });
            }
        }

        public void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                _nameLabelObject.ScaleAnimation(Vector3.zero, 1);
            }

        }

        public void SetTargetLabelText(string text)
        {
            _nameLabelObject.TargetLabel.Text = text;
            // Speech is requested only for target languages other than the two whose labels show
            // the raw Text, and only for non-blank text. The clip arrives through a callback, so
            // AudioClip stays null until then.
            if (UserSettingsHelper.TargetLanguage != MutiLanguage.Language.Russian && 
                UserSettingsHelper.TargetLanguage != MutiLanguage.Language.BritishEnglish)
            {
                    if (text.IsNullOrWhitespace() == false)
                {
                    var synthesizer = new NuanceSpeechSynthesizer("YOUR_NUANCE_APP_ID",
                        "YOUR_NUANCE_APP_KEY");
            
                    synthesizer.Synthesize(_nameLabelObject.TargetLabel.Text, (Language)UserSettingsHelper.TargetLanguage).OnCompleted += (clip) => { AudioClip = clip; };
                }
            }
        }

        public void SetMotherLabelText(string text)
        {
            if (_nameLabelObject.IsMotherActive)
            {
                _nameLabelObject.MotherLabel.Text = text;
            }
            else
            {
                DebugHelper.Log($"Could not set text:{text} because mother label is not active");
            }
        }

        private void OnDestroy()
        {
            Destroy(AudioClip);
        }
    }
}
