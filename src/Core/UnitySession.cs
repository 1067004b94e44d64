/*
 * A base session that only logs each lifecycle call through DebugHelper. The methods are virtual
 * for subclasses to extend. Derived classes raise OnRefresh through ExecuteOnRefresh, since only
 * the declaring class can invoke an event.
 */
using System;
using ValroBex.Core;
using ValroBex.Core.Lesson;
using ValroBex.Foundation;

namespace ValroBex.Core
{
    public class UnitySession : IUnitySession
    {
        public event Action OnRefresh;

        public virtual void StartSession()
        {
            DebugHelper.Log("Starting Unity session.", string.Empty);
        }

        public virtual void PauseSession(int code)
        {
            DebugHelper.Log($"Pausing Unity session with code {code}.", string.Empty);
        }

        public virtual void PauseSession(int code, int lessonId, LessonType lessonType)
        {
            DebugHelper.Log($"Pausing Unity session with code {code} lesson id {lessonId} and type {lessonType}.", string.Empty);
        }

        public virtual void StopSession(int code)
        {
            DebugHelper.Log($"Stopping Unity session with code {code}.", string.Empty);
        }

        /// <summary>
        /// The null-conditional invoke makes this a no-op when there are no subscribers.
        /// </summary>
        protected void ExecuteOnRefresh()
        {
            OnRefresh?.Invoke();
        }
    }
}
