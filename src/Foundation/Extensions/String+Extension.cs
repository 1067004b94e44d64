/*
 * String helpers for capitalising the first character, parsing hex colour strings, checking for
 * null or empty, reversing, repeating and measuring edit distance. TitleCase returns null or empty
 * input unchanged, while Reversed turns both into an empty string.
 */
namespace ValroBex.Foundation.Extensions
{
    using System;
    using UnityEngine;

    public static class StringExtension
    {
        public static string TitleCase(this string value)
        {
            if (value.IsEmpty())
            {
                return value;
            }
            // Only the first character changes and the rest stays as given, so hELLO becomes
            // HELLO.
            return value[0].ToString()
                       .ToUpper() +
                   value.Substring(1);
        }

        /// <summary>
        /// The color of an hexadecimal RRGGBB or RRGGBBAA string (a leading # is allowed).
        /// </summary>
        public static Color ColorHEX(this string hexValue)
        {
            // Missing digits are padded with F, so a six-digit value gets full alpha. For example,
            // #FF8000 becomes FF8000FF, giving red 1, green about 0.502, blue 0 and alpha 1.
            var value = Convert.ToUInt32(hexValue.TrimStart('#').PadRight(8, 'F'), 16);
            return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
        }

        public static bool IsEmpty(this string someString)
        {
            return string.IsNullOrEmpty(someString);
        }

        public static string Reversed(this string originalString)
        {
            if (originalString.IsEmpty())
            {
                return string.Empty;
            }

            var stringChars = originalString.ToCharArray();
            Array.Reverse(stringChars);
            return new string(stringChars);
        }

        public static string Multiply(this string originalString, int multiplier)
        {
            // Builds multiplier placeholder characters and replaces each one with the string. For
            // example, ab times 3 gives ababab. A multiplier of 0 gives an empty string, and a
            // negative one throws.
            var concatenatedString = new string('~', multiplier);
            concatenatedString = concatenatedString.Replace("~", originalString);
            return concatenatedString;
        }

        public static int LevenshteinDistance(this string source, string target)
        {
            int i;
            // Cell i,j holds the distance between the first i source letters and the first j
            // target letters. Row 0 and column 0 count pure insertions or deletions.
            var originalDistanceMatrix = new int[source.Length + 1, target.Length + 1];
            var sourceLetters = source.ToCharArray();
            var targetLetters = target.ToCharArray();
            for (i = 0; i <= sourceLetters.Length; i++)
            {
                originalDistanceMatrix[i, 0] = i;
            }

            for (i = 0; i <= targetLetters.Length; i++)
            {
                originalDistanceMatrix[0, i] = i;
            }

            for (i = 1; i <= sourceLetters.Length; i++)
            {
                for (var j = 1; j <= targetLetters.Length; j++)
                {
                    int cost;
                    if (sourceLetters[i - 1] == targetLetters[j - 1])
                    {
                        cost = 0;
                    }
                    else
                    {
                        cost = 1;
                    }

                    originalDistanceMatrix[i, j] = Math.Min(
                        originalDistanceMatrix[i - 1, j] + 1,
                        Math.Min(
                        originalDistanceMatrix[i, j - 1] + 1,
                        originalDistanceMatrix[i - 1, j - 1] + cost));

                    // An adjacent transposition counts as one edit, so ab to ba gives 1 rather
                    // than 2.
                    if (i > 1 && j > 1 && sourceLetters[i - 1] == targetLetters[j - 2] && sourceLetters[i - 2] == targetLetters[j - 1])
                    {
                        originalDistanceMatrix[i, j] = Math.Min(
                            originalDistanceMatrix[i, j],
                            originalDistanceMatrix[i - 2, j - 2] + cost);
                    }
                }
            }
            return originalDistanceMatrix[sourceLetters.Length, targetLetters.Length];
        }
    }
}
