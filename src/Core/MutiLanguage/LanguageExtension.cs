namespace ValroBex.Core.MutiLanguage
{
    /// <summary>
    /// The codes of a <see cref="Language"/>: the same values as the Foundation languages, so their extension answers.
    /// </summary>
    public static class LanguageExtension
    {
        public static string GetCode(this Language language)
        {
            return ValroBex.Foundation.LanguageExtension.GetCode((ValroBex.Foundation.Language)language);
        }

        public static string GetTagName(this Language language, bool ignoreRegion = false)
        {
            return ValroBex.Foundation.LanguageExtension.GetTagName((ValroBex.Foundation.Language)language, ignoreRegion);
        }

        public static string GetISOTagName(this Language language)
        {
            return ValroBex.Foundation.LanguageExtension.GetISOTagName((ValroBex.Foundation.Language)language);
        }

        public static Language LanguageFromCode(string code)
        {
            return (Language)ValroBex.Foundation.LanguageExtension.LanguageFromCode(code);
        }
    }
}
