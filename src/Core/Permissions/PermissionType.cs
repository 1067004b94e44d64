/*
 * Lists permission kinds; Unknown is 0 and so is the default of an unset field.
 */
namespace ValroBex.Core.Permissions
{
    public enum PermissionType
    {
        Unknown,
        Microphone,
        Camera,
        SpeechRecognition,
        WriteExternalStorage,
        ReadExternalStorage
    }
}
