/*
 * Lists two lesson kinds, Learning (0) and ChatBot (1).
 */
namespace ValroBex.Core.Lesson
{
    public enum LessonType
    {
        Learning,
        ChatBot
    }
}
