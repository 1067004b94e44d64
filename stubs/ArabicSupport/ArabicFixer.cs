// Stand-in for the ArabicSupport plug-in (ArabicSupport): shapes Arabic text for renderers without Arabic support.
// Each letter takes its contextual presentation form (isolated/final/initial/medial, Unicode Arabic Presentation
// Forms-B, and Forms-A for the Persian letters), lam + alef become one ligature, and each line is put in visual
// (left-to-right) order: reversed, with runs of Latin letters and digits kept in reading order. Tashkeel is removed
// unless showTashkeel; digits become Arabic-Indic when useHinduNumbers.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // letter -> (isolated form, number of forms: 1 none-joining, 2 joins the previous letter only, 4 both sides)
        private static readonly Dictionary<char, (char isolated, int forms)> Letters = BuildLetters();

        private static Dictionary<char, (char, int)> BuildLetters()
        {
            var letters = new Dictionary<char, (char, int)>();
            // U+0621..U+063A then U+0641..U+064A, whose forms follow one another from U+FE80 on.
            const string forms = "12222424244444222244444444" + "4444444224";
            char form = '\uFE80';
            for (int i = 0; i < forms.Length; i++)
            {
                char letter = (char)(i < 26 ? 0x0621 + i : 0x0641 + i - 26);
                int count = forms[i] - '0';
                letters[letter] = (form, count);
                form += (char)count;
            }
            letters['\u067E'] = ('\uFB56', 4); // peh
            letters['\u0686'] = ('\uFB7A', 4); // tcheh
            letters['\u0698'] = ('\uFB8A', 2); // jeh
            letters['\u06A9'] = ('\uFB8E', 4); // keheh
            letters['\u06AF'] = ('\uFB92', 4); // gaf
            letters['\u06CC'] = ('\uFBFC', 4); // farsi yeh
            return letters;
        }

        // alef variant -> isolated lam-alef ligature (the final form follows it)
        private static readonly Dictionary<char, char> LamAlef = new Dictionary<char, char>
        {
            ['\u0622'] = '\uFEF5', ['\u0623'] = '\uFEF7', ['\u0625'] = '\uFEF9', ['\u0627'] = '\uFEFB'
        };

        private const char Lam = '\u0644', Tatweel = '\u0640';

        private static bool IsTashkeel(char c) => (c >= '\u064B' && c <= '\u065F') || c == '\u0670';
        private static bool Joins(char c) => c == Tatweel || (Letters.TryGetValue(c, out var l) && l.forms > 1);
        private static bool JoinsNext(char c) => c == Tatweel || (Letters.TryGetValue(c, out var l) && l.forms == 4);
        private static bool IsRtl(char c) => (c >= '\u0590' && c <= '\u08FF' && !(c >= '\u0660' && c <= '\u0669')) || (c >= '\uFB1D' && c <= '\uFEFC');
        private static bool IsLtr(char c) => !IsRtl(c) && char.IsLetterOrDigit(c);

        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            if (string.IsNullOrEmpty(str)) return str;
            bool hasArabic = false;
            foreach (char c in str) hasArabic |= IsRtl(c);
            if (!hasArabic) return str;
            string[] lines = str.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++) lines[i] = Visual(Shape(lines[i], showTashkeel, useHinduNumbers));
            return string.Join("\n", lines);
        }

        // Contextual forms in logical order; tashkeel is transparent for joining.
        private static string Shape(string text, bool showTashkeel, bool useHinduNumbers)
        {
            var output = new StringBuilder();
            char previous = '\0'; // previous letter, skipping tashkeel
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (IsTashkeel(c))
                {
                    if (showTashkeel) output.Append(c);
                    continue;
                }
                if (useHinduNumbers && c >= '0' && c <= '9') c = (char)('\u0660' + c - '0');
                int next = i + 1;
                while (next < text.Length && IsTashkeel(text[next])) next++;
                char following = next < text.Length ? text[next] : '\0';
                bool joinsPrevious = JoinsNext(previous) && Joins(c);
                if (c == Lam && LamAlef.TryGetValue(following, out char ligature))
                {
                    output.Append((char)(ligature + (joinsPrevious ? 1 : 0)));
                    for (int k = i + 1; k < next; k++)
                        if (showTashkeel) output.Append(text[k]);
                    i = next;
                    previous = following; // an alef does not join the next letter
                    continue;
                }
                previous = c;
                if (!Letters.TryGetValue(c, out var letter))
                {
                    output.Append(c);
                    continue;
                }
                bool joinsNext = JoinsNext(c) && Joins(following);
                int offset = letter.forms == 1 ? 0
                    : joinsPrevious && joinsNext ? 3 : joinsNext ? 2 : joinsPrevious ? 1 : 0;
                output.Append((char)(letter.isolated + offset));
            }
            return output.ToString();
        }

        // Right-to-left line to left-to-right display order: clusters (a character and its tashkeel) reversed, runs
        // of left-to-right text (and the neutrals between them) kept in order, brackets mirrored in the rtl parts.
        private static string Visual(string line)
        {
            var clusters = new List<string>();
            for (int i = 0; i < line.Length; i++)
            {
                int end = i + 1;
                while (end < line.Length && IsTashkeel(line[end])) end++;
                clusters.Add(line.Substring(i, end - i));
                i = end - 1;
            }
            var output = new StringBuilder();
            for (int i = clusters.Count - 1; i >= 0; i--)
            {
                if (!IsLtr(clusters[i][0]))
                {
                    char c = clusters[i][0];
                    int mirror = "()[]{}<>".IndexOf(c);
                    output.Append(mirror < 0 ? clusters[i] : ")(][}{><"[mirror].ToString());
                    continue;
                }
                int start = i; // extend the ltr run backwards over neutrals that lie between ltr characters
                for (int k = i - 1; k >= 0 && !IsRtl(clusters[k][0]); k--)
                    if (IsLtr(clusters[k][0])) start = k;
                for (int k = start; k <= i; k++) output.Append(clusters[k]);
                i = start;
            }
            return output.ToString();
        }
    }
}
