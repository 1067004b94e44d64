/*
 * Reports session pauses and stops to the hosting Android activity after the base class has
 * handled them. Pauses call the Java stopUnity method with a code and a JSON string. That string
 * is an empty object "{}" for a plain pause and carries unitId and unitType when a lesson is
 * given. Stops call finishUnity with the code only.
 */
using ValroBex.Core.Lesson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace ValroBex.Core.Android
{
    public sealed class AndroidUnitySession : UnitySession
    {
        private Lazy<AndroidJavaObject> _lazyAndroidJavaObject = new Lazy<AndroidJavaObject>(Helpers.AndroidHelper.GetCurrentActivity);

        private AndroidJavaObject _androidJavaObject
        {
            get => _lazyAndroidJavaObject.Value;
        }

        public override void PauseSession(int code)
        {
            base.PauseSession(code);
            JObject resultJson = new JObject();
            _androidJavaObject.Call("stopUnity", code, resultJson.ToString(Formatting.None));
        }

        public override void PauseSession(int code, int lessonId, LessonType lessonType)
        {
            base.PauseSession(code, lessonId, lessonType);
            // Learning becomes "lesson", ChatBot becomes "bot", and any other lesson type leaves
            // an empty string in unitType.
            string type = string.Empty;
            switch (lessonType)
            {
                case LessonType.Learning:
                    type = "lesson";
                    break;

                case LessonType.ChatBot:
                    type = "bot";
                    break;
            }
            JObject resultJson = new JObject
            {
                { "unitId", lessonId },
                { "unitType", type }
            };
            _androidJavaObject.Call("stopUnity", code, resultJson.ToString(Formatting.None));
        }

        public override void StopSession(int code)
        {
            base.StopSession(code);
            _androidJavaObject.Call("finishUnity", code);
        }
    }
}
