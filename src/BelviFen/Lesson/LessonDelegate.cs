using System.Collections.Generic;
using ValroBex.BelviFen.Lesson.Quiz;
using ValroBex.Core.Models.Output;

namespace ValroBex.BelviFen.Lesson
{
    /// <summary>
    /// What a lesson asks of the scene playing it.
    /// </summary>
    public interface LessonDelegate
    {
        void lessonRequestsObject(string objectName);

        void lessonRequestsInputUI();

        void lessonRequestsContinueUI();

        void lessonRequestsOutputData(AbstractLesson lesson, OutputData outputData, bool isTarget);

        void lessonReachedSuccess(AbstractLesson lesson, OutputData outputData);

        void lessonReachedRetry(AbstractLesson lesson, OutputData outputData);

        void lessonReachedNextStep(AbstractLesson lesson, QuizType quizType, int quizIndex, bool skipped = false);

        void lessonAddedSuggestions(AbstractLesson lesson, List<OutputData> suggestions);
    }
}
