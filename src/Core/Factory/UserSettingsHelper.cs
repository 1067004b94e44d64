/*
 * Exposes user settings as static read-through properties backed by one AndroidUserSettings
 * instance created on first access. Only phonetic display is writable: setting it stores the value
 * and then raises ShowPhonetic so listeners can refresh.
 */
using System;
using ValroBex.Core.Android;
using ValroBex.Core.MutiLanguage;

namespace ValroBex.Core.Factory
{
    public static class UserSettingsHelper
    {
        #region EVENTS
        public static event Action ShowPhonetic; 
        #endregion
        
        #region FIELDS
        private static Lazy<UserSettings> s_lazyUserSettings = new Lazy<UserSettings>(() => new AndroidUserSettings());
        

        #endregion
        
        #region PROPERTIES

        public static string AuthKey => s_lazyUserSettings.Value.AuthKey;

        public static string UserAgent => s_lazyUserSettings.Value.UserAgent;

        public static Language MotherLanguage => s_lazyUserSettings.Value.MotherLanguage;
        
        public static Language TargetLanguage => s_lazyUserSettings.Value.TargetLanguage;

        public static bool IsIntroDone => s_lazyUserSettings.Value.IsIntroDone;

        public static bool UsePhonetic
        {
            get => s_lazyUserSettings.Value.IsPhoneticActive;
            // The event fires on every assignment, even if the value is unchanged, and only after
            // the stored value is updated.
            set
            {
                s_lazyUserSettings.Value.IsPhoneticActive = value;
                ShowPhonetic?.Invoke();
            }
        }

        #endregion
    }
}
