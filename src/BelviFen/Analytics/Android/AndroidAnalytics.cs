/*
 * Forwards analytics events from Unity to the hosting Android activity. Each override first runs
 * the base class logic. It then calls a Java method on the current activity, passing the payload
 * as compact single-line JSON. The activity is looked up lazily, but the constructor reads its
 * sourceID field right away, so the lookup happens as soon as the object is built.
 */
using ValroBex.Core.Android.Helpers;
using ValroBex.Core.Lesson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using U3D.Threading.Tasks;
using UnityEngine;

namespace ValroBex.BelviFen.Analytics.Android
{
    public sealed class AndroidAnalytics : ValroBex.BelviFen.Analytics.Analytics
    {

        private Lazy<AndroidJavaObject> _lazyAndroidObject = new Lazy<AndroidJavaObject>(AndroidHelper.GetCurrentActivity);

        private AndroidJavaObject _androidObject
        {
            get => _lazyAndroidObject.Value;
        }

        public AndroidAnalytics()
        {
            // The Java int is cast directly onto the ARSources enum values.
            SourceId = (ARSources)_androidObject.Get<int>("sourceID");
        }

        public override void SendAnalyticsMessage(AnalyticsType type, JObject analyticsPayload)
        {
            base.SendAnalyticsMessage(type, analyticsPayload);
            _androidObject.Call("sendAnalyticsMessage",(int)type, analyticsPayload.ToString(Formatting.None));
        }

        public override void SendLessonCompleteMessage(int lessonId, LessonType lessonType, int version, JObject analyticsPayload)
        {
            base.SendLessonCompleteMessage(lessonId, lessonType, version, analyticsPayload);
            // Lesson types other than Learning and ChatBot leave unitType empty, and that empty
            // string is still sent to Java.
            string unitType = string.Empty;

            switch (lessonType)
            {
                case LessonType.Learning:
                    unitType = "lesson";
                    break;

                case LessonType.ChatBot:
                    unitType = "bot";
                    break;
            }

            _androidObject.Call("sendCompleteMessage", unitType, lessonId, version, analyticsPayload.ToString(Formatting.None));
        }
    }
}
