/*
 * Drives an AR assistant character through placement as a hologram, a spawn effect that swaps in
 * the real model, speech playback with speech-bubble text, animator triggers, look-at IK fading,
 * facial blend-shape emotions and outfit changes. AwakeComponent finds the child objects and
 * builds the AudioPlayer. StartComponent hides everything, enters placing mode and wires the
 * player's start and end events. Those events switch between random talking gestures while long
 * audio plays and idle animations after eight silent seconds. UpdatePosition, ShowHologram and
 * SpawnFemale run the placement flow, and IsRepositioning gates audio so playback waits or pauses
 * until the character is placed again.
 */
using ValroBex.AR.UI;
using ValroBex.AR.Effects;
using ValroBex.Core;
using ValroBex.Core.Audio;
using ValroBex.Foundation.Extensions;
using ValroBex.Core.Models.Output;
using ValroBex.InputSystem.Components.WorldObjects.AR;
using ValroBex.BelviFen.Cloths;
using DG.Tweening;
using JetBrains.Annotations;
using RootMotion.FinalIK;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using DebugHelper = ValroBex.Foundation.DebugHelper;

namespace ValroBex.AR.Character
{
    [RequireComponent(typeof(EAudioSource))]
    public class Female : ARSceneObject
    {
        /// <summary>
        /// Set from outside while the character is being moved. ShowOutputDatas waits on it before
        /// playing, and SpawnFemale resumes audio and clears it once the spawn delay ends.
        /// </summary>
        public bool IsRepositioning;
        
        [HideInInspector]
        public bool IsIdle;
        
        [SerializeField]
        private Emotions _emotions;

        /// <summary>
        /// Seconds SpawnFemale waits after starting the effect before raising FemaleDidSpawn or
        /// FemaleDidReposition.
        /// </summary>
        private float _spawnAnimationDuration = 3f;

        public AssistantSpeechBubble SpeechBubble;

        [HideInInspector]
        private EAudioSource AudioSource;
        
        [HideInInspector]
        public bool ShouldPlayRandomAnimations = false;
        private Animator _animator;
        private GameObject _femaleNormal;
        private ARSceneObject _femaleHologram;
        private SpawnEffect _spawnEffect;
        private GameObject _placeQuad;
        private bool _isIKRemoved = false;
        /// <summary>
        /// Trigger names PlayRandomIdleAnimation picks from with equal chance.
        /// </summary>
        private List<string> _idleAnimations = new List<string>
        {
            "WaitingIdle",
            "IdleWave",
            "WaitingIdle1"
        };

        /// <summary>
        /// Trigger names whose animations turn look-at IK off, mapped to the seconds before it is
        /// turned back on. StartComponent replaces each value with the length of the controller
        /// clip of the same name, so these numbers only hold for keys with no matching clip.
        /// </summary>
        private Dictionary<string, float> _animationsWithoutLookAtIK =
            new Dictionary<string, float>()
            {
                { "Amazed", 7f } ,
                { "HowCute", 7f },
                { "Scared", 7f },
                { "Scared1", 7f},
                { "WaitingIdle1", 7f},
                {"Mic", 12},
                {"Piano", 5},
                {"Guitar", 9},
                {"Violin", 13},
                {"Tomato Drop", 8},
                {"Soup", 8},
                {"Matrix Spoon", 6},
                {"Carrot", 5},
                {"Cup", 7},
                {"Sun", 2}
            };

        //Quizz
        private string _quizzAnimationName;
        
        
        /// <summary>
        /// Last output kept when ShowOutputDatas is asked to save it; a saved null makes
        /// ShowLastTargetOutputData do nothing.
        /// </summary>
        [CanBeNull]
        private OutputData _currentOutputData;

        /// <summary>
        /// These timers are stopped or disposed when audio starts and when the component is
        /// destroyed.
        /// </summary>
        private TimingHandler _randomIdleAnimationHandler;
        
        private TimingHandler _isIdleTimingHandler;
        private TimingHandler _randomSpeakingAnimationHandler;

        public event Action FemaleDidSpawn;
        public event Action FemaleDidReposition;
        public event Action DidFinishAnimation;

        public override bool IsPlacing
        {
            get { return base.IsPlacing; }
            // Entering placing mode restarts the hologram's editing animation. Leaving it does
            // nothing here, so SpawnFemale stops that animation itself.
            protected set
            {
                base.IsPlacing = value;
                if (value)
                {
                    _femaleHologram.PlayAnimationEditing();
                }
            }
        }

        [CanBeNull]
        public Outfits Outfits { get; private set; }
        public AudioPlayer AudioPlayer { get; private set; }

        #region
        
        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            // The model, hologram and placement quad are child objects found by name, so renaming
            // them in the hierarchy makes these lookups fail with a null reference.
            _femaleNormal = transform.Find(nameof(Female)).gameObject;
            _femaleHologram = transform.Find("Hologram").GetComponent<ARSceneObject>();
            _placeQuad = Transform.Find("PlaceQuad").gameObject;
            _placeQuad.SetActive(false);
            _spawnEffect = GetComponentInChildren<SpawnEffect>();
            AudioSource = GetComponent<EAudioSource>();
            _animator = GetComponent<Animator>();
            // Outfits may be absent; the outfit methods then just invoke their callbacks.
            Outfits = GetComponent<Outfits>();
            AudioPlayer = new AudioPlayer(AudioSource);
            // Each output component that starts playing shows its text, animation and a delayed
            // smile through this handler.
            AudioPlayer.OnAudioPlayerDidStartPlayingOutputData += HandleOnAudioPlayerDidStartPlayingOutputData;

        }

        protected override void StartComponent()
        {
            base.StartComponent();
            
            SpeechBubble.Alpha = 0;
            SpeechBubble.LabelTarget.Text = string.Empty;
            
            //Spawn
            _femaleNormal.SetActive(false);
            _femaleHologram.gameObject.SetActive(false);
            _spawnEffect.gameObject.SetActive(false);
            // Placing mode here also starts the hologram's editing animation through the IsPlacing
            // setter.
            IsPlacing = true;

            //IK
            //Get animation lenght
            var animationClips = _animator.runtimeAnimatorController.animationClips;
            foreach (var animationClip in animationClips)
            {
                // Example: a clip named Piano lasting 4.2 seconds changes the Piano entry from 5
                // to 4.2.
                if (_animationsWithoutLookAtIK.Keys.Contains(animationClip.name))
                {
                    _animationsWithoutLookAtIK[animationClip.name] = animationClip.length;
                }
            }

            //Play Idle animation
            AudioPlayer.OnAudioPlayerDidEndPlaying += (flags) =>
            {
                // Talking gestures stop as soon as playback ends.
                if (_randomSpeakingAnimationHandler != null)
                {
                    _randomSpeakingAnimationHandler.Stop();
                }
                if (ShouldPlayRandomAnimations)
                {
                    // After 8 seconds without new playback the character counts as idle; a new
                    // start cancels this timer. Idle animations then begin unless the end flags
                    // equal 8.
                    _isIdleTimingHandler = TimingHandler.CallDelayed(8f, () =>
                    {
                        IsIdle = true;
                        
                        DebugHelper.Log("Start idle animations", string.Empty);
                        if (IsIdle && flags != 8)
                        {
                            //Make female looking around every 12-18 seconds
                            _randomIdleAnimationHandler = TimingHandler.CallPeriodically(0,
                                new System.Random().Next(12, 18),
                                PlayRandomIdleAnimation);
                        }
                    });   
                }
                
            };
            // Async so it can await the output duration. The idle state is cleared first so no
            // idle animation starts during speech.
            AudioPlayer.OnAudioPlayerDidStartPlaying += async (additionalFlags) =>
            {
                if (_isIdleTimingHandler != null)
                {
                    _isIdleTimingHandler.Stop();
                }

                IsIdle = false;
                if (_randomIdleAnimationHandler != null)
                {
                    // Idle animations were running, so they are disposed. Unless the flags equal
                    // 8, the animator returns to the default idle pose and look-at IK is restored.
                    _randomIdleAnimationHandler.Dispose();
                    _randomIdleAnimationHandler = null;
                    //Play Idle
                    if (additionalFlags != 8)
                    {
                        PlayDefaultIdleAnimation();
                    }
                    DebugHelper.Log("Idle animations stopped", string.Empty);
                }

                //Random animations
                if (ShouldPlayRandomAnimations)
                {
                    var outputDuration = await AudioPlayer.CalculateOutputDuration();
                    DebugHelper.Log($"Length of total audio:{outputDuration} seconds", string.Empty);
                    // Only outputs longer than 10 seconds get gestures, and an earlier gesture
                    // timer is disposed first so two never run together. Example: 14 seconds of
                    // audio starts a timer with first argument 5 and a second drawn as 4 or 5.
                    if (outputDuration > 10f)
                    {
                        if (_randomSpeakingAnimationHandler != null)
                        {
                            _randomSpeakingAnimationHandler.Dispose();
                        }

                        _randomSpeakingAnimationHandler = TimingHandler.CallPeriodically(
                            5,
                            new System.Random().Next(4, 6),
                            () =>
                            {
                                PlayRandomAnimation();
                            });
                    }
                }
            
            };
        }
        
        protected override void DestroyComponent()
        {
            base.DestroyComponent();
            // Disposing the timers keeps their callbacks from touching this component after it is
            // destroyed.
            if (_randomIdleAnimationHandler != null)
            {
                _randomIdleAnimationHandler.Dispose();
            }
            if (_randomSpeakingAnimationHandler != null)
            {
                _randomSpeakingAnimationHandler.Dispose();
            }
            if (_isIdleTimingHandler != null)
            {
                _isIdleTimingHandler.Dispose();
            }
            IsIdle = false;
        }
        #endregion

        #region Public methods
        public override void UpdatePosition(Vector3 position)
        {
            Camera camera = Camera.main;
            
            // Only horizontal distance counts, so height differences between camera and point are
            // ignored.
            float distance = Vector2.Distance(new Vector2(position.x, position.z),
                new Vector2(camera.transform.position.x, camera.transform.position.z));
            
            //Do nothing if the sphere is too close
            if (distance < .2f) return;
            
            //Make sure that it is going to be placed between 1 and 2.5 meters from user
            if (distance < 1f || distance > 2.5f)
            {
                float x = position.x - camera.transform.position.x;
                float y = position.z - camera.transform.position.z;
                float newX = 0;
                float newY = 0;
                float moveRatio = 0;
                if (distance < 1)
                {
                    moveRatio = 1 / distance;
                }
                else if(distance > 2.5f)
                {
                    moveRatio = 2.5f / distance;
                }

                newX = moveRatio * x + camera.transform.position.x;
                newY = moveRatio * y + camera.transform.position.z;
                position = new Vector3(newX, position.y, newY);
            }
            
            base.UpdatePosition(position);
            // Using the character's own height for the target turns it toward the camera only
            // around the vertical axis.
            Vector3 lookPosition = new Vector3(camera.transform.position.x, PositionWorld.y, camera.transform.position.z);
            this.transform.LookAt(lookPosition);
        }
        
        public void ShowHologram()
        {
            _femaleNormal.gameObject.SetActive(false);
            _femaleHologram.gameObject.SetActive(true);
            IsPlacing = true;
            _placeQuad.SetActive(true);
            
            // The collider stays off while placing and is turned back on by SpawnFemale.
            GetComponent<BoxCollider>().enabled = false;
            if (IsRepositioning)
            {
                // While repositioning, the bubble fades out and keeps its alpha so SpawnFemale can
                // restore it.
                SpeechBubble.HideAndStoreAlphaValue(0.2f, null);
            }
        }

        public void SpawnFemale()
        {
            // Returns when the model is already visible, so repeated calls do nothing.
            if (_femaleNormal.activeSelf) return;
            
            GetComponent<BoxCollider>().enabled = true;
            IsPlacing = false;
            _femaleHologram.StopAnimationEditing();
            _placeQuad.SetActive(false);
            _spawnEffect.gameObject.SetActive(true);
        
            // The handler removes itself after one use, which needs the variable declared before
            // the lambda so it can reference itself. It is subscribed before PlayEffect so the max
            // point is not missed.
            Action actionMaxPoint=null;
            actionMaxPoint = () =>
            {
                _femaleHologram.gameObject.SetActive(false);
                _femaleNormal.SetActive(true);
                _spawnEffect.OnMaxPointReached -= actionMaxPoint;
            };
            _spawnEffect.OnMaxPointReached += actionMaxPoint;

            TimingHandler.CallDelayed(_spawnAnimationDuration, () =>
            {
                // After the fixed spawn delay, a first spawn raises FemaleDidSpawn. A reposition
                // instead resumes paused audio, restores the bubble's stored alpha, clears the
                // flag and raises FemaleDidReposition.
                if (!IsRepositioning)
                {
                    FemaleDidSpawn?.Invoke();
                }
                else
                {
                    Resume();
                    SpeechBubble.RestoreAlfaValue(0.2f, null);
                    IsRepositioning = false;
                    FemaleDidReposition?.Invoke();
                }
            });
            _spawnEffect.PlayEffect();
        }


        public async void ShowOutputDatas([CanBeNull] OutputData outputData, int additionalFlags = 0, bool force = false, bool shouldSaveOutput = true, bool shouldShowThinkingDots = false)
        {
            // Saving happens before the null check, so a null output still replaces the saved one.
            if (shouldSaveOutput)
            {
                _currentOutputData = outputData;
            }

            if (outputData == null)
            {
                return;
            }
    
            Action actionPlayOutputData = async () =>
            {
                // Playback waits until repositioning ends, checked again when this runs after the
                // thinking-dots delay.
                await new WaitUntil(() => !IsRepositioning);
                
                // force plays audio even when the output itself says not to, which
                // ShowLastTargetOutputData relies on.
                if (outputData.ShouldPlayAudio || force)
                {
                    
                    Action<OutputDataComponent> actionAudioStartCallback = null;
                    // One-shot callback for the first started component. If a reposition began
                    // meanwhile, audio pauses until it ends and then resumes; the thinking dots
                    // are hidden and the callback unsubscribes.
                    actionAudioStartCallback = async (component) =>
                    {
                        if (IsRepositioning)
                        {
                            Pause();
                        }
                        await new WaitUntil(() => !IsRepositioning);
                        Resume();
                        
                        //Remove typing indicator
                        SpeechBubble.HideThinkingDots();
                        //Unsubscribe from current event.
                        AudioPlayer.OnAudioPlayerDidStartPlayingOutputData -= actionAudioStartCallback;
                    };
                    DebugHelper.Log($"Female audio play", string.Empty);
                    AudioPlayer.Play(outputData, additionalFlags);
                    AudioPlayer.OnAudioPlayerDidStartPlayingOutputData += actionAudioStartCallback;
                }
            };

            // With thinking dots, the dots appear once repositioning ends and playback starts 1.5
            // seconds later.
            if (shouldShowThinkingDots)
            {
                await new WaitUntil(() => !IsRepositioning);
                SpeechBubble.ShowThinkingDots();
                TimingHandler.CallDelayed(1.5f, () =>
                    {
                        actionPlayOutputData();
                    });
                
            }
            else
            {
                actionPlayOutputData();
            }
        }

        public void ShowLastTargetOutputData(int additionalFlags = 0)
        {
            if (_currentOutputData == null)
            {
                return;
            }
            // Replays the saved output with force set, so it plays audio even when ShouldPlayAudio
            // is false, and saves it again.
            ShowOutputDatas(_currentOutputData, additionalFlags, true, true, false);
        }

        public void PlayAnimation(string animationName)
        {
            // A null or empty name, or the literal no animation, leaves the animator untouched.
            if (string.IsNullOrEmpty(animationName)
                || animationName == "no animation")
                return;

            // Clearing a pending DefaultIdle trigger keeps it from firing over the requested
            // animation.
            _animator.ResetTrigger("DefaultIdle");

            _animator.SetTrigger(animationName);
            // Listed animations fade look-at IK out and back in after the mapped seconds. For
            // example, Mic fades IK out and RestoreIK runs 12 seconds later unless StartComponent
            // replaced that value.
            if (_animationsWithoutLookAtIK.Keys.Contains(animationName))
            {
                RemoveIK();
                TimingHandler.CallDelayed(_animationsWithoutLookAtIK[animationName], () =>
                {
                    RestoreIK();
                });
            }
        }

        public void PlayNodHeadAnimation()
        {
            _animator.SetTrigger("Nod");
        }

        public void PlayCorrectFeedbackAnimation()
        {
            _animator.SetTrigger("Like");
        }

        public void PlayWrongFeedbackAnimation()
        {
            _animator.SetTrigger("Disappointed");
        }

        public void PlayRandomAnimation()
        {
            // Random.Next(3, 5) returns 3 or 4, so only Gesture3 and Gesture4 are triggered.
            _animator.SetTrigger("Gesture" + new System.Random().Next(3,5));
        }

        public void PlayDefaultIdleAnimation()
        {
            // IK is restored first so the idle pose uses the look-at target again; if IK was off,
            // this also raises DidFinishAnimation.
            RestoreIK();
            _animator.SetTrigger("DefaultIdle");
        }

        public void PlayRandomIdleAnimation()
        {
            // Goes through PlayAnimation, so WaitingIdle1 also turns IK off for its mapped time.
            PlayAnimation(_idleAnimations[new System.Random().Next(_idleAnimations.Count)]);
        }

        public void Resume()
        {
            AudioPlayer.Resume( );
        }

        public void Pause()
        {
            DebugHelper.Log("Female audio paused", string.Empty);
            AudioPlayer.Pause();
        }

        public void PlayQuizzAnimation()
        {
            // A null or empty name is ignored by PlayAnimation.
            PlayAnimation(_quizzAnimationName);
        }

        public void RemoveIK()
        {
            // The flag makes repeated calls no-ops, so overlapping animations don't restart the
            // fade. The weight tweens to 0 over 0.6 seconds.
            if (!_isIKRemoved)
            {
                
                var lookAtIk = GetComponent<LookAtIK>();
                DOTween.To(() => lookAtIk.solver.IKPositionWeight,
                    value => lookAtIk.solver.IKPositionWeight = value,
                    0, 0.6f);
                _isIKRemoved = true;
            }
        }

        public void RestoreIK()
        {
            // Acts only after RemoveIK, tweening the weight to 0.82 over 0.6 seconds. Only then
            // does it mark the character idle and raise DidFinishAnimation.
            if (_isIKRemoved)
            {
                var lookAtIk = GetComponent<LookAtIK>();
                DOTween.To(() => lookAtIk.solver.IKPositionWeight,
                    value => lookAtIk.solver.IKPositionWeight = value,
                    .82f, 0.6f);
                IsIdle = true;
                DidFinishAnimation?.Invoke();
                _isIKRemoved = false;
            }
        }

        #endregion

        #region Outfits
        
        public void ChangeOutfitToDefault(Action completionCallback)
        {
            // Without an Outfits component the callback runs at once and no effect plays.
            if (!Outfits)
            {
                completionCallback?.Invoke();
                return;
            }
            
            // The outfit swaps at the effect's max point and the callback runs at its min point;
            // both handlers unsubscribe themselves after one call.
            Action actionMaxPoint=null;
            actionMaxPoint = () =>
            {
                Outfits.ChangeOutfitToDefault();
                _spawnEffect.OnMaxPointReached -= actionMaxPoint;
            };
            _spawnEffect.OnMaxPointReached += actionMaxPoint;
        
            Action actionMinPoint=null;
            actionMinPoint = () =>
            {
                completionCallback?.Invoke();
                _spawnEffect.OnMinPointReached -= actionMinPoint;
            };
            _spawnEffect.OnMinPointReached += actionMinPoint;
            _spawnEffect.PlayEffect();
        }

        public void ChangeOutfitTo(string outfitName, Action completionCallback)
        {
            if (!Outfits)
            {
                completionCallback?.Invoke();
                return;
            }

            // Asking for the outfit already worn completes immediately without the effect.
            if (Outfits.CurrentOutfit.Name == outfitName)
            {
                completionCallback?.Invoke();
                return;
            }
            
            Action actionMaxPoint=null;
            actionMaxPoint = () =>
            {
                Outfits.ChangeOutfitTo(outfitName);
                _spawnEffect.OnMaxPointReached -= actionMaxPoint;
            };
            _spawnEffect.OnMaxPointReached += actionMaxPoint;
        
            Action actionMinPoint=null;
            actionMinPoint = () =>
            {
                completionCallback?.Invoke();
                _spawnEffect.OnMinPointReached -= actionMinPoint;
            };
            _spawnEffect.OnMinPointReached += actionMinPoint;
            _spawnEffect.PlayEffect();
        }

        #endregion

        private void PlayEmotion(string emotionName)
        {
            // An empty name leaves the face as it is.
            if (emotionName.IsEmpty())
            {
                return;
            }
            Dictionary<int,float > targetEmotionDictionary = _emotions.EmotionsDictionary[emotionName];
            SkinnedMeshRenderer meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            Mesh mesh = GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;

            // Every blend shape tweens over 0.3 seconds from its current weight. Shapes listed in
            // the emotion go to their mapped weight and all others go to 0. Example: an emotion
            // mapping shape 2 to 100 moves shape 2 from 0 to 100, and moves an unlisted shape at
            // 40 down to 0.
            for (int blendShapeCount = mesh.blendShapeCount, j = 0; j < blendShapeCount; j++)
            {
                float currentWeight = meshRenderer.GetBlendShapeWeight(j);
                // Copied because the lambdas would otherwise all capture the shared loop variable
                // and see its final value.
                int index = j;
                if (targetEmotionDictionary.ContainsKey(j))
                {
                    DOTween.To(value =>
                            {
                                meshRenderer.SetBlendShapeWeight(index, value);
                            }, currentWeight,  
                            targetEmotionDictionary[j],
                            0.3f);
                }
                else
                {
                    DOTween.To(value =>
                            {
                                meshRenderer.SetBlendShapeWeight(index, value);
                            }, currentWeight,
                            0f,
                            0.3f);
                }
            }
        }

        private void HandleOnAudioPlayerDidStartPlayingOutputData(OutputDataComponent dataComponent)
        {
            // Runs for each output component that starts: bubble text, then the component's
            // animation, then a relaxed smile 3 seconds later.
            SpeechBubble.Show(dataComponent, true);
            PlayAnimation(dataComponent.AnimationName);
            TimingHandler.CallDelayed(3, () =>
            {
                PlayEmotion("Smile relaxed");
            });
        }

    }
}
