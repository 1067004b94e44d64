/*
 * Analytics enums with explicit starting values. Later members count up implicitly from the
 * previous one. AnalyticsStepId runs from PinTap 1 to CameraArPermissionSettings 18. AnalyticsType
 * runs from ArTutorialStepEnter 5 to PermissionDenied 16.
 */
namespace ValroBex.BelviFen.Analytics
{
    public enum ARSources
    {
        /// <summary>
        /// Each source carries an explicit number, so renumbering changes the values of
        /// already-built data.
        /// </summary>
        ARPin = 1,
        CategoryScreen = 2,
        ARLesson = 3,
        ARBot = 4,
    }

    public enum AnalyticsStepId
    {
        /// <summary>
        /// Only PinTap is numbered. Inserting a member mid-list shifts every later value; for
        /// example, SurfaceScanEnd is 11 because it is the eleventh member.
        /// </summary>
        PinTap = 1,
        MicrophoneArPermission,
        MicrophoneArPermissionNative,
        CameraArPermission,
        CameraArPermissionNative,
        SceneDownloadStart,
        SceneDownloadEnd,
        InitObjects,
        SurfaceScanPopup,
        SurfaceScanStart,
        SurfaceScanEnd,
        GirlPlacing,
        iosSpeechOpen,
        MicrophoneArPermissionAccept,
        CameraArPermissionAccept,
        iosSpeechAccept,
        MicrophoneArPermissionSettings,
        CameraArPermissionSettings,
    }

    public enum AnalyticsType
    {
        /// <summary>
        /// The values begin at 5 rather than 0; PermissionPopupPress works out to 15.
        /// </summary>
        ArTutorialStepEnter = 5,
        ArTutorialStepQuit,
        ArTutorialStepBackPressed,
        LearningUnitOpen,
        LearningUnitStepRetry,
        LearningUnitStepDone,
        LearningUnitDone,
        LearningUnitFail,
        LearningUnitQuit,
        LearningUnitStartIntent,
        PermissionPopupPress,
        PermissionDenied
    }

    public enum QuizStepResult
    {
        /// <summary>
        /// Numbering starts at 1, so the default 0 of an unset field matches no result.
        /// </summary>
        Correct = 1,
        AlmostCorrect = 2,
        Wrong = 3,
        Skipped = 4,
    }
}
