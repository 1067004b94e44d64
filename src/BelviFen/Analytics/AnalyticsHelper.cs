/*
 * Sends analytics events from static callers to a single Android analytics implementation that is
 * created on first use. Callers either pass a ready JObject or let a helper build one from step or
 * learning-unit fields. Every payload built here records the current SourceId as an integer
 * "sourceID", so setting SourceId first affects all later payloads. GetPayloadForLessonComplete
 * builds only the step fields; the lesson id, type and version go to SendLessonCompleteMessage as
 * separate arguments.
 */
namespace ValroBex.BelviFen.Analytics
{
    using ValroBex.BelviFen.Analytics.Android;
    using Newtonsoft.Json.Linq;
    using System;
    using ValroBex.Core.Lesson;

    public static class AnalyticsHelper
    {
        /// <summary>
        /// The instance is not created until some member here is first touched, including a read or
        /// write of SourceId. The default Lazy mode builds it only once, even when several threads
        /// touch it first.
        /// </summary>
        private static Lazy<Analytics> s_lazyAnalyticsImplementation = new Lazy<Analytics>(() => new AndroidAnalytics());

        private static Analytics s_analyticsImplementation => s_lazyAnalyticsImplementation.Value;

        public static ARSources SourceId
        {
            get { return s_analyticsImplementation.SourceId;}
            set { s_analyticsImplementation.SourceId = value; }
        }

        public static void SendAnalyticsMessage(AnalyticsType type, JObject analyticsPayload)
        {
            s_analyticsImplementation.SendAnalyticsMessage(type, analyticsPayload);
        }

        public static void SendSimpleAnalyticsMessage(AnalyticsType type, AnalyticsStepId analyticsStepId)
        {
            JObject analyticsPayload = new JObject();
            analyticsPayload.Add("stepID", (int)analyticsStepId);
            analyticsPayload.Add("sourceID", (int)s_analyticsImplementation.SourceId);

            SendAnalyticsMessage(type, analyticsPayload);
        }

        public static void SendLearningUnitAnalyticsMessage(AnalyticsType analyticsType, int lessonType, int lessonId, int version, int stepIndex, string stepType, int quizStepResult = 1)
        {
            JObject analyticsPayload = new JObject();

            // Only 0 maps to "lesson"; any other value, for example 2 or -1, is sent as "bot".
            var lessonTypeString = lessonType == 0 ? "lesson" : "bot";
            analyticsPayload.Add("unitType", lessonTypeString);
            analyticsPayload.Add("unitId", lessonId);
            analyticsPayload.Add("unitVersion", version);
            analyticsPayload.Add("stepIndex", stepIndex);
            // quizStepResult is 1 when the caller passes no quiz result.
            analyticsPayload.Add("stepResult", quizStepResult);
            analyticsPayload.Add("sourceID", (int)s_analyticsImplementation.SourceId);
            analyticsPayload.Add("stepType", stepType);

            SendAnalyticsMessage(analyticsType, analyticsPayload);
        }

        public static void SendLessonCompleteMessage(int lessonId, LessonType lessonType, int version, JObject analyticsPayload)
        {
            s_analyticsImplementation.SendLessonCompleteMessage(lessonId, lessonType, version, analyticsPayload);
        }

        public static JObject GetPayloadForLessonComplete(string stepType, int stepIndex, int quizStepResult = 1)
        {
            JObject analyticsPayload = new JObject();
            analyticsPayload.Add("stepType", stepType);
            analyticsPayload.Add("stepIndex", stepIndex);
            analyticsPayload.Add("stepResult", quizStepResult);
            analyticsPayload.Add("sourceID", (int)s_analyticsImplementation.SourceId);

            return analyticsPayload;
        }
    }
}
