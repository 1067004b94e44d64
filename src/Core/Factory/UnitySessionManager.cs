/*
 * Forwards session start, pause and stop calls, and OnRefresh subscriptions, to a session object
 * created on first use as an AndroidUnitySession. It derives from AutoMonoSingleton and marks
 * itself persistent before the base Awake runs, so subscribers and session state outlive scene
 * changes.
 */
using System;
using ValroBex.Core.Android;
using ValroBex.Core.Lesson;

namespace ValroBex.Core.Factory
{
    public sealed class UnitySessionManager : AutoMonoSingleton<UnitySessionManager>, IUnitySession
    {
        #region FIELDS
        /// <summary>
        /// Created lazily, so no platform session exists until the first event subscription or
        /// session call.
        /// </summary>
        private Lazy<UnitySession> _lazyUnitySession = new Lazy<UnitySession>(() => new AndroidUnitySession());  
       #endregion
        
        #region PROPERTIES
        private IUnitySession _unitySessionImplementation => _lazyUnitySession.Value;

        #endregion
        
        #region EVENTS

        /// <summary>
        /// Subscriptions go straight to the underlying session's event, so handlers are raised by
        /// that session and not by this manager.
        /// </summary>
        public event Action OnRefresh
        {
            add => _unitySessionImplementation.OnRefresh += value;
            remove => _unitySessionImplementation.OnRefresh -= value;
        }

        #endregion
        
        #region AWAKE-SETUP METHODS
        protected override void AwakeComponent()
        {
            IsPersistantThroughScenes = true; // Required after LanScene to keep the start session callbacks
            
            base.AwakeComponent();
        }
        #endregion
        
        #region PUBLIC METHODS

        public void StartSession() => _unitySessionImplementation.StartSession();
        
        public void PauseSession(int code) => _unitySessionImplementation.PauseSession(code);
       
        public void PauseSession(int code, int lessonId, LessonType lessonType) => _unitySessionImplementation.PauseSession(code, lessonId, lessonType);
        
        public void StopSession(int code) => _unitySessionImplementation.StopSession(code);
        
        #endregion
       
    }
}
