/*
 * Holds user settings with fixed defaults. Only IsPhoneticActive has a setter; the other values
 * are virtual getter-only properties, changeable only by overriding.
 */
using ValroBex.Core.MutiLanguage;

namespace ValroBex.Core
{
    public class UserSettings
    {
        public virtual bool IsPhoneticActive { get; set; }

        public virtual string AuthKey { get; } = "YOUR_AUTH_KEY";

        public virtual string UserAgent { get; } = "Solretia/7.0";
        public virtual Language MotherLanguage { get; } = Language.BritishEnglish;
        public virtual Language TargetLanguage { get; } = Language.Russian;
        public virtual bool IsIntroDone { get; } = true;
    }
}
