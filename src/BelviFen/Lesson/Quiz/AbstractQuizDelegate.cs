namespace ValroBex.BelviFen.Lesson.Quiz
{
    /// <summary>
    /// What a quiz asks of the lesson playing it.
    /// </summary>
    public interface AbstractQuizDelegate
    {
        void QuizRequestForSpawn(AbstractQuiz quiz, string objectToSpawn);

        void QuizRequestForInputUI(AbstractQuiz quiz);

        void QuizRequestForContinueUI(AbstractQuiz quiz);

        void QuizReachedComponent(AbstractQuiz quiz, QuizComponent quizComponent);

        void QuizReachedSuccess(AbstractQuiz quiz);

        void QuizReachedRetry(AbstractQuiz quiz);
    }
}
