/*
 * Singleton that answers lesson settings by forwarding each property to an AndroidLessonSettings
 * built on first read.
 */
using System;
using ValroBex.Core.Lesson.Base;
using ValroBex.Core.Lesson.Base.Android;

namespace ValroBex.Core.Lesson
{
    public sealed class LessonSettingsManager : AutoMonoSingleton<LessonSettingsManager>, ILessonSettings
    {
        /// <summary>
        /// Lazy defers building the Android settings until a property is read; they are then used
        /// through ILessonSettings.
        /// </summary>
        private Lazy<LessonSettings> _lazyLessonSettings = new Lazy<LessonSettings>(() => { return new AndroidLessonSettings(); });

        private ILessonSettings _lessonSettingsImplementation => _lazyLessonSettings.Value;

        public int LessonId => _lessonSettingsImplementation.LessonId;
        public LessonType LessonType => _lessonSettingsImplementation.LessonType;
        public int ResourcesVersion => _lessonSettingsImplementation.ResourcesVersion;
    }
}
