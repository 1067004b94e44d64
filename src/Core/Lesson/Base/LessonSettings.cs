using ValroBex.Foundation;

namespace ValroBex.Core.Lesson.Base
{
    /// <summary>
    /// The lesson the host asks to play. Platforms override it with what their host app says.
    /// </summary>
    public class LessonSettings : ILessonSettings
    {
        public virtual int LessonId
        {
            get
            {
                DebugHelper.Log("No platform lesson settings: lesson id 0.", "Lesson settings");
                return 0;
            }
        }

        public virtual LessonType LessonType
        {
            get
            {
                DebugHelper.Log($"No platform lesson settings: lesson type {LessonType.Learning}.", "Lesson settings");
                return LessonType.Learning;
            }
        }

        public virtual int ResourcesVersion
        {
            get
            {
                DebugHelper.Log("No platform lesson settings: resources version 0.", "Lesson settings");
                return 0;
            }
        }
    }
}
