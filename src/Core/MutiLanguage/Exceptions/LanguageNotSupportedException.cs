using System;

namespace ValroBex.Core.MutiLanguage.Exceptions
{
    public class LanguageNotSupportedException : Exception
    {
        public LanguageNotSupportedException(Language language) : base($"Language ({language}) not supported. Please check supported languages.")
        {
        }
    }
}
