namespace ValroBex.BelviFen.Lesson.Quiz
{
    public enum QuizType
    {
        Intro,
        Outro,
        Output,
        Comment,
        Examination,
        Imitate,
        Observe
    }
}
