/*
 * Looks up localized strings by calling the current activity's getLocalization method with the
 * key. The activity is resolved on the first lookup and reused afterwards.
 */
using ValroBex.Core.Android.Helpers;
using System;
using UnityEngine;

namespace ValroBex.Core.Localization.Android
{
    public sealed class AndroidLocalization : ILocalization
    {
        private Lazy<AndroidJavaObject> _lazyAndroidObject = new Lazy<AndroidJavaObject>(AndroidHelper.GetCurrentActivity);

        public string GetLocalizationForKey(string localizationKey)
        {
            return _lazyAndroidObject.Value.Call<string>("getLocalization", localizationKey);
        }
    }
}
