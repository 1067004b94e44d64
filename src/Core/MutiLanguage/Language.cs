/*
 * Lists languages with explicit, non-contiguous numbers.
 */
namespace ValroBex.Core.MutiLanguage
{
    public enum Language
    {
        /// <summary>
        /// None is 0, so an unset Language field reads as None. Values 6, 24 and 30 to 32 are
        /// absent, so casting an integer outside the listed values yields an unnamed Language.
        /// </summary>
        None = 0,
        BritishEnglish = 1,
        German = 2,
        Italian = 3,
        Spanish = 4,
        French = 5,
        Romanian = 7,
        Hungarian = 8,
        Czech = 9,
        Russian = 10,
        Danish = 11,
        Dutch = 12,
        Norwegian = 13,
        Korean = 14,
        Swedish = 15,
        Finnish = 16,
        Japanese = 17,
        BrazilianPortuguese = 18,
        AmericanEnglish = 19,
        Chinese = 20,
        Turkish = 21,
        Arabic = 22,
        Hebrew = 23,
        Hindi = 25,
        Thai = 26,
        Vietnamese = 27,
        Greek = 28,
        Indonesian = 29,
        Ukrainian = 33,
        Croatian = 34,
        Polish = 35
    }
}
