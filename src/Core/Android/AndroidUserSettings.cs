/*
 * Supplies user settings by reading fields of the current Android activity through JNI. Nothing is
 * cached: every property access reads the Java field again, so changes made on the Java side show
 * up on the next read.
 */
using ValroBex.Core.Localization;
using ValroBex.Core.MutiLanguage;
using System;
using UnityEngine;

namespace ValroBex.Core.Android
{
    public sealed class AndroidUserSettings : UserSettings
    {
        private Lazy<AndroidJavaObject> _lazyAndroidJavaObject = new Lazy<AndroidJavaObject>(Helpers.AndroidHelper.GetCurrentActivity);

        private AndroidJavaObject _androidJavaObject
        {
            get => _lazyAndroidJavaObject.Value;
        }

        public override string AuthKey => _androidJavaObject.Get<string>("authKey");

        public override string UserAgent => _androidJavaObject.Get<string>("userAgent");

        public override Language MotherLanguage
        {
            get
            {
                // The raw string read from the motherLang field is converted by LanguageFromCode;
                // the same conversion is applied to targetLang below.
                return LanguageExtension.LanguageFromCode(_androidJavaObject.Get<string>("motherLang"));
            }
        }

        public override Language TargetLanguage
        {
            get
            {
                return LanguageExtension.LanguageFromCode(_androidJavaObject.Get<string>("targetLang"));
            }
        }

        public override bool IsIntroDone => _androidJavaObject.Get<bool>("isIntroDone");

        public override bool IsPhoneticActive
        {
            get => _androidJavaObject.Get<bool>("isPhoneticActive");

            // The value goes straight into the activity's field, so the next get returns whatever
            // the Java side then holds, not a copy kept here.
            set
            {
                _androidJavaObject.Set("isPhoneticActive", value);
            }
        }
    }
}
