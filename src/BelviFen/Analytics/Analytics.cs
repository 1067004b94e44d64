namespace ValroBex.BelviFen.Analytics
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using ValroBex.Core.Lesson;
    using ValroBex.Foundation;

    /// <summary>
    /// Sends the analytics of the AR scene. Platforms override it to hand them to their host app.
    /// </summary>
    public class Analytics
    {
        private const string LOG_ANALYTICS_SUBTYPE = "Analytics";

        public ARSources SourceId { get; set; }

        public virtual void SendAnalyticsMessage(AnalyticsType type, JObject analyticsPayload)
        {
            DebugHelper.Log($"Analytics message {type}: {analyticsPayload.ToString(Formatting.None)}", LOG_ANALYTICS_SUBTYPE);
        }

        public virtual void SendLessonCompleteMessage(int lessonId, LessonType lessonType, int version, JObject analyticsPayload)
        {
            DebugHelper.Log($"Lesson complete message for {lessonType} {lessonId} version {version}: {analyticsPayload.ToString(Formatting.None)}", LOG_ANALYTICS_SUBTYPE);
        }
    }
}
