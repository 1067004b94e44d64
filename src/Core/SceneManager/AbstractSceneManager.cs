/*
 * Base for per-scene singleton managers that follow a fixed lifecycle. Awake makes the black
 * screen fully opaque. Start raises did-load and then will-appear, fades the screen out, and
 * raises did-appear once the fade ends. Each lifecycle hook logs and then invokes its inspector
 * UnityEvent, and subclasses extend a hook by overriding it. Pause and resume arrive either from
 * the application pause message, marked as background, or from the public Pause and Resume calls.
 */
using ValroBex.Core.InputSystem.Components.UI;
using DG.Tweening;
using ValroBex.Core.Managers;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using ValroBex.Foundation;

namespace ValroBex.Core.SceneManager
{
    public abstract class AbstractSceneManager<T> : MonoSingleton<T> where T : AbstractSceneManager<T>
    {
        #region Vars

        private const string LOG_LIFECYCLE_SUBTYPE_NAME = "Scene lifecycle";

        [FoldoutGroup("Components")]
        [Required("A black UIImage is needed.")]
        public UIImage ImageBlackScreen;

        [HideInInspector] 
        public bool IsPaused = false;

        [FoldoutGroup("Events", false)]
        public UnityEvent OnSceneDidLoadEvent;

        [FoldoutGroup("Events", false)]
        public UnityEvent OnSceneWillAppearEvent;

        [FoldoutGroup("Events", false)]
        public UnityEvent OnSceneDidAppearEvent;

        [FoldoutGroup("Events", false)]
        public UnityEvent OnSceneWillDisappear;

        [FoldoutGroup("Events", false)]
        public UnityEvent OnSceneDidDisappear;

        [FoldoutGroup("Events", false)]
        public UnityEvent OnPauseEvent;

        [FoldoutGroup("Events", false)]
        public UnityEvent OnResumeEvent;
        [FoldoutGroup("Tweaks")]
        public float FadeTimeBlackScreen = 1;

        /// <summary>
        /// Set by SceneDidLoad. OnResume does nothing until then, so a resume that arrives before
        /// Start neither logs nor invokes OnResumeEvent.
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// Resolved on the first read of NetworkManager. An active NetworkManager that already
        /// exists is reused; otherwise a new GameObject carrying one is created. The result is
        /// cached per scene manager instance.
        /// </summary>
        private System.Lazy<NetworkManager> _lazyNetworkManager = new System.Lazy<NetworkManager>(() =>
        {
            var networkManager = FindObjectOfType<NetworkManager>();

            // Unity's overloaded bool test also treats a destroyed component as missing.
            if (!networkManager)
            {
                // Create network manager
                var managerGameObject = new GameObject("NetworkManager");
                networkManager = managerGameObject.AddComponent<NetworkManager>();
            }

            return networkManager;
        });

        #endregion

        #region Props

        public NetworkManager NetworkManager => _lazyNetworkManager.Value;

        #endregion

        #region MonoBehaviour lifecycle

        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            // Make sure the black screen is visible
            ImageBlackScreen.Alpha = 1f;
        }

        protected override void StartComponent()
        {
            base.StartComponent();

            SceneDidLoad();

            SceneWillAppear();

            // Without an image the scene appears at once. Otherwise SceneDidAppear is handed to
            // FadeOutAnimation as its completion callback and runs when the fade ends.
            if (ImageBlackScreen == null)
            {
                SceneDidAppear();
                return;
            }
            // Fade the black screen
            ImageBlackScreen.FadeOutAnimation(FadeTimeBlackScreen, SceneDidAppear);
        }

        /// <summary>
        /// Unity message. This is the only path that updates IsPaused, so the public Pause and
        /// Resume leave it unchanged.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            IsPaused = pauseStatus;

            if (IsPaused)
            {
                OnPause(true);
            }
            else
            {
                OnResume(true);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Passes false to mark an in-app pause rather than the application going to the
        /// background.
        /// </summary>
        public void Pause()
        {
            OnPause(false);
        }

        public void Resume()
        {
            OnResume(false);
        }

        protected virtual void SceneDidLoad()
        {
            DebugHelper.Log("Scene did load.", LOG_LIFECYCLE_SUBTYPE_NAME);
            _isLoaded = true;
            // An unassigned event is skipped without error.
            if (OnSceneDidLoadEvent == null) return;
            OnSceneDidLoadEvent.Invoke();
        }

        protected virtual void SceneWillAppear()
        {
            DebugHelper.Log("Scene will appear.", LOG_LIFECYCLE_SUBTYPE_NAME);
            if (OnSceneWillAppearEvent == null) return;
            OnSceneWillAppearEvent.Invoke();
        }

        protected virtual void SceneDidAppear()
        {
            DebugHelper.Log("Scene did appear.", LOG_LIFECYCLE_SUBTYPE_NAME);
            if (OnSceneDidAppearEvent == null) return;
            OnSceneDidAppearEvent.Invoke();
        }

        protected virtual void SceneWillDisappear()
        {
            DebugHelper.Log("Scene will disappear.", LOG_LIFECYCLE_SUBTYPE_NAME);
            if (OnSceneWillDisappear == null) return;
            OnSceneWillDisappear.Invoke();
        }

        protected virtual void SceneDidDisappear()
        {
            DebugHelper.Log("Scene did disappear.", LOG_LIFECYCLE_SUBTYPE_NAME);
            if (OnSceneDidDisappear == null) return;
            OnSceneDidDisappear.Invoke();
        }

        /// <summary>
        /// Unlike OnResume, this runs even before the scene has loaded.
        /// </summary>
        protected virtual void OnPause(bool isBackground)
        {
            DebugHelper.Log($"Scene paused. Is in background {isBackground}.", LOG_LIFECYCLE_SUBTYPE_NAME);
            if (OnPauseEvent == null) return;
            OnPauseEvent.Invoke();
        }

        protected virtual void OnResume(bool isBackground)
        {
            if (!_isLoaded) return;
            DebugHelper.Log($"Scene resumed. From background {isBackground}.", LOG_LIFECYCLE_SUBTYPE_NAME);
            if (OnResumeEvent == null) return;
            OnResumeEvent.Invoke();
        }

        #endregion
    }
}
