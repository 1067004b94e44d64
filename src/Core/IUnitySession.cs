/*
 * Declares a session lifecycle contract: start, pause with a code and optional lesson details, and
 * stop, plus a refresh event.
 */
using System;
using ValroBex.Core.Lesson;

namespace ValroBex.Core
{
    public interface IUnitySession
    {
        event Action OnRefresh;

        void StartSession();
        void PauseSession(int code);
        void PauseSession(int code, int lessonId, LessonType lessonType);
        void StopSession(int code);
    }
}
