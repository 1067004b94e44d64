using ValroBex.Core.Lesson;
using ValroBex.Core.MutiLanguage;
using ValroBex.BelviFen.Analytics;
using System;

/// <summary>
/// Declares a contract exposing credentials, languages, lesson identity, premium and intro flags,
/// resources version and analytics source. Its calls report lesson completion, pause or stop Unity
/// by code, and look up localized strings.
/// </summary>
public interface INativeCommunication
{
    /// <summary>
    /// This is a settable Action rather than an event, so assigning it replaces any earlier
    /// handler.
    /// </summary>
    Action OnRefreshLesson { get; set; }
    string AuthentificationKey { get; }
    Language MotherLanguage { get; }
    Language TargetLanguage { get; }
    int LessonID { get; }
    LessonType LessonType { get; }
    bool HasPremium { get; }
    bool IsIntroDone { get; }
    int ResourcesVersion { get; }
    ARSources SourceId { get; set; }
    void SendLessonCompleteMessage(int lessonID, LessonType lessonType, int version, string analyticsPayload);

    void PauseUnity(int code);

    void StopUnity(int code);

    string GetLocalization(string key);
}
