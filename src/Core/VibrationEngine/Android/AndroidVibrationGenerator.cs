/*
 * Plays vibrations through the Java VibrationGenerator class, whose instance is created lazily on
 * first use. Both overloads call the static Java play method and pass the current activity, which
 * is fetched anew on each call.
 */
using System;
using UnityEngine;

namespace ValroBex.Core.VibrationEngine.Android
{
    public class AndroidVibrationGenerator : VibrationGenerator
    {
        private const string ANDROID_CLASS_NAME = "com.valrobex.vibrationengine.VibrationGenerator";

        private Lazy<AndroidJavaObject> _lazyAndroidJavaObject = new Lazy<AndroidJavaObject>(() =>
        {
            return new AndroidJavaObject(ANDROID_CLASS_NAME);
        });

        private AndroidJavaObject _androidJavaObject
        {
            get => _lazyAndroidJavaObject.Value;
        }

        public override void Play(VibrationType vibrationType)
        {
            base.Play(vibrationType);
            _androidJavaObject.CallStatic("play", ValroBex.Core.Android.Helpers.AndroidHelper.GetCurrentActivity(), (int)vibrationType);
        }

        /// <summary>
        /// Sends a raw pattern of longs with a repeat value that defaults to -1 and goes to Java
        /// unchanged; this overload does not call base.Play.
        /// </summary>
        public void Play(long[] pattern, int repeat = -1)
        {
            _androidJavaObject.CallStatic("play", ValroBex.Core.Android.Helpers.AndroidHelper.GetCurrentActivity(), pattern, repeat);
        }
    }
}
