/*
 * Exposes read-only lesson identity: its id, its type and a resources version number.
 */
namespace ValroBex.Core.Lesson.Base
{
    public interface ILessonSettings
    {
        int LessonId { get; }
        LessonType LessonType { get; }
        int ResourcesVersion { get; }
    }
}
