/*
 * Maps each Language value to several string forms: a language-region code, a short tag, a
 * three-letter ISO-style tag and a localization key. It also converts Unity's SystemLanguage and
 * the short tags back to Language. The four forward maps are switches over the same thirty
 * languages, and any unlisted value yields an empty string. The short tag is the only form with a
 * reverse lookup, so GetTagName and LanguageFromCode must stay in step when a language is added or
 * renamed.
 */
namespace ValroBex.Foundation
{
    using UnityEngine;

    public static class LanguageExtension
    {
        /// <summary>
        /// Gives codes in the form language-REGION. For example, BritishEnglish gives en-GB and
        /// Chinese gives zh-CN.
        /// </summary>
        public static string GetCode(this Language language)
        {
            switch (language)
            {
                case Language.Arabic:
                    return "ar-SA";
                case Language.BrazilianPortuguese:
                    return "pt-BR";
                case Language.Czech:
                    return "cs-CZ";
                case Language.Danish:
                    return "da-DK";
                case Language.German:
                    return "de-DE";
                case Language.Greek:
                    return "el-GR";
                case Language.BritishEnglish:
                    return "en-GB";
                case Language.Spanish:
                    return "es-ES";
                case Language.Finnish:
                    return "fi-FI";
                case Language.French:
                    return "fr-FR";
                case Language.Hebrew:
                    return "he-IL";
                case Language.Hindi:
                    return "hi-IN";
                case Language.Croatian:
                    return "hr-HR";
                case Language.Hungarian:
                    return "hu-HU";
                case Language.Indonesian:
                    return "id-ID";
                case Language.Italian:
                    return "it-IT";
                case Language.Japanese:
                    return "ja-JP";
                case Language.Korean:
                    return "ko-KR";
                // Norwegian uses nb here and in GetTagName, but nor in GetISOTagName.
                case Language.Norwegian:
                    return "nb-NO";
                case Language.Dutch:
                    return "nl-NL";
                case Language.Polish:
                    return "pl-PL";
                case Language.Romanian:
                    return "ro-RO";
                case Language.Russian:
                    return "ru-RU";
                case Language.Swedish:
                    return "sv-SE";
                case Language.Thai:
                    return "th-TH";
                case Language.Turkish:
                    return "tr-TR";
                case Language.Ukrainian:
                    return "uk-UA";
                // The two English variants are the only pair that share a language part, so en
                // alone cannot tell them apart.
                case Language.AmericanEnglish:
                    return "en-US";
                case Language.Vietnamese:
                    return "vi-VN";
                case Language.Chinese:
                    return "zh-CN";
                // Language.None and any other unlisted value give an empty string. An empty result
                // therefore means there is no mapping.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Most short tags are the language part of GetCode, but three are not: br, cz and ua. The
        /// English variants get en_gb and en_us, with an underscore, unless ignoreRegion is set.
        /// </summary>
        public static string GetTagName(this Language language, bool ignoreRegion = false)
        {
            switch (language)
            {
                case Language.Arabic:
                    return "ar";
                case Language.BrazilianPortuguese:
                    // Brazilian Portuguese is br rather than pt, and LanguageFromCode expects br.
                    return "br";
                case Language.Czech:
                    return "cz";
                case Language.Danish:
                    return "da";
                case Language.German:
                    return "de";
                case Language.Greek:
                    return "el";
                case Language.BritishEnglish:
                    // With ignoreRegion both English variants collapse to en, which
                    // LanguageFromCode does not parse back. That form is one-way.
                    return ignoreRegion ? "en" : "en_gb";
                case Language.Spanish:
                    return "es";
                case Language.Finnish:
                    return "fi";
                case Language.French:
                    return "fr";
                case Language.Hebrew:
                    return "he";
                case Language.Hindi:
                    return "hi";
                case Language.Croatian:
                    return "hr";
                case Language.Hungarian:
                    return "hu";
                case Language.Indonesian:
                    return "id";
                case Language.Italian:
                    return "it";
                case Language.Japanese:
                    return "ja";
                case Language.Korean:
                    return "ko";
                case Language.Norwegian:
                    return "nb";
                case Language.Dutch:
                    return "nl";
                case Language.Polish:
                    return "pl";
                case Language.Romanian:
                    return "ro";
                case Language.Russian:
                    return "ru";
                case Language.Swedish:
                    return "sv";
                case Language.Thai:
                    return "th";
                case Language.Turkish:
                    return "tr";
                case Language.Ukrainian:
                    // Ukrainian's tag is ua, not the uk of GetCode, and LanguageFromCode expects
                    // ua.
                    return "ua";
                case Language.AmericanEnglish:
                    return ignoreRegion ? "en" : "en_us";
                case Language.Vietnamese:
                    return "vi";
                case Language.Chinese:
                    return "zh";
                // An empty tag here becomes None in LanguageFromCode.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gives three-letter language and country tags; for example, German gives deu-DEU. Chinese
        /// uses cmn, and Arabic's region part differs from GetCode's SA, so these tags do not
        /// follow GetCode mechanically.
        /// </summary>
        public static string GetISOTagName(this Language language)
        {
            switch (language)
            {
                case Language.Arabic:
                    return "ara-XWW";
                case Language.BrazilianPortuguese:
                    return "por-BRA";
                case Language.Czech:
                    return "ces-CZE";
                case Language.Danish:
                    return "dan-DNK";
                case Language.German:
                    return "deu-DEU";
                case Language.Greek:
                    return "ell-GRC";
                // Both English variants share eng and differ only in the country part.
                case Language.BritishEnglish:
                    return "eng-GBR";
                case Language.Spanish:
                    return "spa-ESP";
                case Language.Finnish:
                    return "fin-FIN";
                case Language.French:
                    return "fra-FRA";
                case Language.Hebrew:
                    return "heb-ISR";
                case Language.Hindi:
                    return "hin-IND";
                case Language.Croatian:
                    return "hrv-HRV";
                case Language.Hungarian:
                    return "hun-HUN";
                case Language.Indonesian:
                    return "ind-IDN";
                case Language.Italian:
                    return "ita-ITA";
                case Language.Japanese:
                    return "jpn-JPN";
                case Language.Korean:
                    return "kor-KOR";
                case Language.Norwegian:
                    return "nor-NOR";
                case Language.Dutch:
                    return "nld-NLD";
                case Language.Polish:
                    return "pol-POL";
                case Language.Romanian:
                    return "ron-ROU";
                case Language.Russian:
                    return "rus-RUS";
                case Language.Swedish:
                    return "swe-SWE";
                case Language.Thai:
                    return "tha-THA";
                case Language.Turkish:
                    return "tur-TUR";
                case Language.Ukrainian:
                    return "ukr-UKR";
                case Language.AmericanEnglish:
                    return "eng-USA";
                case Language.Vietnamese:
                    return "vie-VNM";
                // Chinese is tagged cmn-CHN here, unlike the zh of the other maps.
                case Language.Chinese:
                    return "cmn-CHN";
                default:
                    // Unlisted values give an empty string here as well.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Every single-word enum name is upper-cased into a key; for example, Japanese gives
        /// LANGUAGE_JAPANESE. The three compound names get fixed keys instead.
        /// </summary>
        public static string GetLocalizationKey(this Language language)
        {
            switch (language)
            {
                case Language.Arabic:
                    // Each generic case takes the enum name, so renaming an enum member changes
                    // its key.
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                // Upper-casing the compound name would give BRAZILIANPORTUGUESE with no separator.
                // The key is written out and shared with plain Portuguese.
                case Language.BrazilianPortuguese:
                    return "LANGUAGE_PORTUGUESE";
                case Language.Czech:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Danish:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.German:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Greek:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                // British English takes the plain English key, while American English has its own.
                case Language.BritishEnglish:
                    return "LANGUAGE_ENGLISH";
                case Language.Spanish:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Finnish:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.French:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Hebrew:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Hindi:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Croatian:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Hungarian:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Indonesian:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Italian:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Japanese:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Korean:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Norwegian:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Dutch:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Polish:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Romanian:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Russian:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Swedish:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Thai:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Turkish:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Ukrainian:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                // The American key keeps an underscore between its words, unlike the automatic
                // keys.
                case Language.AmericanEnglish:
                    return "LANGUAGE_AMERICAN_ENGLISH";
                case Language.Vietnamese:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                case Language.Chinese:
                    return $"LANGUAGE_{language.ToString().ToUpper()}";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps Unity's device language to a Language. English becomes British English and
        /// Portuguese becomes Brazilian Portuguese.
        /// </summary>
        public static Language ConvertSystemLanguageToLanguage(SystemLanguage systemLanguage)
        {
            switch (systemLanguage)
            {
                // Each case pairs a SystemLanguage with the Language of the same name, except
                // where noted.
                case SystemLanguage.Arabic:
                    return Language.Arabic;
                case SystemLanguage.English:
                    return Language.BritishEnglish;
                case SystemLanguage.Czech:
                    return Language.Czech;
                case SystemLanguage.Danish:
                    return Language.Danish;
                case SystemLanguage.Dutch:
                    return Language.Dutch;
                case SystemLanguage.Finnish:
                    return Language.Finnish;
                case SystemLanguage.French:
                    return Language.French;
                case SystemLanguage.German:
                    return Language.German;
                case SystemLanguage.Greek:
                    return Language.Greek;
                case SystemLanguage.Hebrew:
                    return Language.Hebrew;
                case SystemLanguage.Hungarian:
                    return Language.Hungarian;
                case SystemLanguage.Italian:
                    return Language.Italian;
                case SystemLanguage.Japanese:
                    return Language.Japanese;
                case SystemLanguage.Korean:
                    return Language.Korean;
                case SystemLanguage.Norwegian:
                    return Language.Norwegian;
                case SystemLanguage.Polish:
                    return Language.Polish;
                case SystemLanguage.Portuguese:
                    return Language.BrazilianPortuguese;
                case SystemLanguage.Romanian:
                    return Language.Romanian;
                case SystemLanguage.Russian:
                    return Language.Russian;
                // SerboCroatian is taken as Croatian.
                case SystemLanguage.SerboCroatian:
                    return Language.Croatian;
                case SystemLanguage.Spanish:
                    return Language.Spanish;
                case SystemLanguage.Swedish:
                    return Language.Swedish;
                case SystemLanguage.Thai:
                    return Language.Thai;
                case SystemLanguage.Turkish:
                    return Language.Turkish;
                case SystemLanguage.Ukrainian:
                    return Language.Ukrainian;
                case SystemLanguage.Vietnamese:
                    return Language.Vietnamese;
                case SystemLanguage.Indonesian:
                    return Language.Indonesian;
                // All three Chinese variants collapse to the single Chinese value.
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    return Language.Chinese;
                // No case here yields Hindi or AmericanEnglish, and every other system language
                // gives None.
                default:
                    return Language.None;
            }
        }

        /// <summary>
        /// Reverses GetTagName without ignoreRegion, so every tag it returns maps back to the same
        /// Language; for example, ua gives Ukrainian. Matching is exact and case-sensitive, so en,
        /// EN, en-GB and null all give None.
        /// </summary>
        public static Language LanguageFromCode(string code)
        {
            switch (code)
            {
                case "ar":
                    return Language.Arabic;
                case "br":
                    return Language.BrazilianPortuguese;
                case "cz":
                    return Language.Czech;
                case "da":
                    return Language.Danish;
                case "de":
                    return Language.German;
                case "el":
                    return Language.Greek;
                // en_gb and en_us use the underscore form that GetTagName produces.
                case "en_gb":
                    return Language.BritishEnglish;
                case "es":
                    return Language.Spanish;
                case "fi":
                    return Language.Finnish;
                case "fr":
                    return Language.French;
                case "he":
                    return Language.Hebrew;
                case "hi":
                    return Language.Hindi;
                case "hr":
                    return Language.Croatian;
                case "hu":
                    return Language.Hungarian;
                case "id":
                    return Language.Indonesian;
                case "it":
                    return Language.Italian;
                case "ja":
                    return Language.Japanese;
                case "ko":
                    return Language.Korean;
                case "nb":
                    return Language.Norwegian;
                case "nl":
                    return Language.Dutch;
                case "pl":
                    return Language.Polish;
                case "ro":
                    return Language.Romanian;
                case "ru":
                    return Language.Russian;
                case "sv":
                    return Language.Swedish;
                case "th":
                    return Language.Thai;
                case "tr":
                    return Language.Turkish;
                // ua, not uk, is the Ukrainian tag accepted here.
                case "ua":
                    return Language.Ukrainian;
                case "en_us":
                    return Language.AmericanEnglish;
                case "vi":
                    return Language.Vietnamese;
                case "zh":
                    return Language.Chinese;
                // Unknown tags give None rather than throwing.
                default:
                    return Language.None;
            }
        }
    }
}
