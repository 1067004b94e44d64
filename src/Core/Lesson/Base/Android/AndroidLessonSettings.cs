/*
 * Reads the current lesson's id, type and resources version from fields of the hosting Android
 * activity. The activity is fetched lazily on first use, and the fields are read afresh on every
 * property access.
 */
using System;
using UnityEngine;

namespace ValroBex.Core.Lesson.Base.Android
{
    public sealed class AndroidLessonSettings : LessonSettings
    {
        private Lazy<AndroidJavaObject> _lazyAndroidObject = new Lazy<AndroidJavaObject>(ValroBex.Core.Android.Helpers.AndroidHelper.GetCurrentActivity);

        public override int LessonId => _androidObject.Get<int>("learningUnitId");

        public override LessonType LessonType
        {
            get
            {
                // Only "lesson" and "bot" are recognized; any other value, including a null
                // string, falls back to Learning.
                switch (_androidObject.Get<string>("learningUnitType"))
                {
                    case "lesson":
                        return LessonType.Learning;

                    case "bot":
                        return LessonType.ChatBot;

                    default:
                        return LessonType.Learning;
                }
            }
        }

        public override int ResourcesVersion => _androidObject.Get<int>("resourcesVersion");

        private AndroidJavaObject _androidObject
        {
            get => _lazyAndroidObject.Value;
        }
    }
}
