// Stand-in for Arabic Support's ArabicFixerTool (its shaping core, missing from src): joins Arabic letters into their presentation forms and lays the line out right to left.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    internal class ArabicFixerTool
    {
        internal static bool showTashkeel = true;
        internal static bool useHinduNumbers = false;

        // Presentation Forms-B per letter from U+0621 to U+064A: isolated, final, initial, medial.
        // A letter that joins only to the letter before it has no initial or medial form (0).
        static readonly Dictionary<char, char[]> forms = new Dictionary<char, char[]>();

        static ArabicFixerTool()
        {
            Add('\u0621', 0xFE80, false);
            Add('\u0622', 0xFE81, false);
            Add('\u0623', 0xFE83, false);
            Add('\u0624', 0xFE85, false);
            Add('\u0625', 0xFE87, false);
            Add('\u0626', 0xFE89, true);
            Add('\u0627', 0xFE8D, false);
            Add('\u0628', 0xFE8F, true);
            Add('\u0629', 0xFE93, false);
            // From teh to ghain the dual-joining and the right-joining letters take 4 and 2 slots.
            int code = 0xFE95;
            foreach (char letter in "\u062A\u062B\u062C\u062D\u062E\u062F\u0630\u0631\u0632\u0633\u0634\u0635\u0636\u0637\u0638\u0639\u063A")
            {
                bool dual = "\u062F\u0630\u0631\u0632".IndexOf(letter) < 0;
                Add(letter, code, dual);
                code += dual ? 4 : 2;
            }
            code = 0xFED1;
            foreach (char letter in "\u0641\u0642\u0643\u0644\u0645\u0646\u0647\u0648\u0649\u064A")
            {
                bool dual = "\u0648\u0649".IndexOf(letter) < 0;
                Add(letter, code, dual);
                code += dual ? 4 : 2;
            }
        }

        static void Add(char letter, int isolated, bool dual)
        {
            bool joins = letter != '\u0621';
            forms[letter] = new char[] {
                (char)isolated,
                joins ? (char)(isolated + 1) : (char)0,
                dual ? (char)(isolated + 2) : (char)0,
                dual ? (char)(isolated + 3) : (char)0 };
        }

        static bool IsMark(char c)
        {
            return (c >= '\u064B' && c <= '\u065F') || c == '\u0670';
        }

        // The letter joins to the one before it (tatweel joins both ways).
        static bool JoinsBefore(char c)
        {
            return c == '\u0640' || (forms.ContainsKey(c) && forms[c][1] != 0);
        }

        // The letter joins to the one after it.
        static bool JoinsAfter(char c)
        {
            return c == '\u0640' || (forms.ContainsKey(c) && forms[c][2] != 0);
        }

        static int LamAlef(char alef)
        {
            switch (alef)
            {
                case '\u0622': return 0xFEF5;
                case '\u0623': return 0xFEF7;
                case '\u0625': return 0xFEF9;
                case '\u0627': return 0xFEFB;
            }
            return 0;
        }

        /// <summary>
        /// Shapes one line and returns it in visual order, for a renderer that draws left to right.
        /// </summary>
        internal static string FixLine(string str)
        {
            // Logical order first: drop or keep the marks, swap the digits.
            List<char> text = new List<char>();
            foreach (char c in str)
            {
                if (IsMark(c) && !showTashkeel)
                    continue;
                if (useHinduNumbers && c >= '0' && c <= '9')
                    text.Add((char)('\u0660' + (c - '0')));
                else
                    text.Add(c);
            }

            // Joining: each letter looks past marks to its neighbours. Lam followed by alef becomes
            // one ligature that joins only to the letter before it.
            List<string> clusters = new List<string>();
            char previous = '\0';
            for (int i = 0; i < text.Count; i++)
            {
                char c = text[i];
                int next = i + 1;
                while (next < text.Count && IsMark(text[next]))
                    next++;
                char after = next < text.Count ? text[next] : '\0';
                string shaped;
                if (IsMark(c) && clusters.Count > 0)
                {
                    clusters[clusters.Count - 1] += c;
                    continue;
                }
                bool before = JoinsAfter(previous) && JoinsBefore(c);
                if (c == '\u0644' && LamAlef(after) != 0)
                {
                    StringBuilder ligature = new StringBuilder();
                    ligature.Append((char)(LamAlef(after) + (before ? 1 : 0)));
                    for (int m = i + 1; m < next; m++)
                        ligature.Append(text[m]);
                    shaped = ligature.ToString();
                    i = next;
                    previous = after;
                }
                else
                {
                    if (forms.ContainsKey(c))
                    {
                        bool joinAfter = JoinsAfter(c) && JoinsBefore(after);
                        int form = before ? (joinAfter ? 3 : 1) : (joinAfter ? 2 : 0);
                        shaped = forms[c][form].ToString();
                    }
                    else
                        shaped = c.ToString();
                    previous = c;
                }
                clusters.Add(shaped);
            }

            // Visual order: the line runs right to left; runs of Latin letters and digits, and runs of
            // Arabic-Indic digits, keep their own left-to-right order, with the signs between two
            // characters of the same run.
            int count = clusters.Count;
            bool[] ltr = new bool[count];
            int lastStrong = -1;
            int lastKind = 0;
            for (int i = 0; i < count; i++)
            {
                char c = clusters[i][0];
                if (!char.IsLetterOrDigit(c))
                    continue;
                int kind = c >= '\u0660' && c <= '\u0669' ? 2 : c >= '\u0590' && (c <= '\u08FF' || (c >= '\uFB1D' && c <= '\uFEFC')) ? 0 : 1;
                if (kind != 0)
                {
                    if (kind == lastKind)
                        for (int k = lastStrong + 1; k < i; k++)
                            ltr[k] = true;
                    ltr[i] = true;
                }
                lastStrong = i;
                lastKind = kind;
            }

            StringBuilder line = new StringBuilder();
            int end = count - 1;
            while (end >= 0)
            {
                if (ltr[end])
                {
                    int start = end;
                    while (start > 0 && ltr[start - 1])
                        start--;
                    for (int k = start; k <= end; k++)
                        line.Append(clusters[k]);
                    end = start - 1;
                }
                else
                {
                    line.Append(Mirror(clusters[end]));
                    end--;
                }
            }
            return line.ToString();
        }

        static string Mirror(string cluster)
        {
            int index = "()[]{}<>".IndexOf(cluster[0]);
            if (index < 0)
                return cluster;
            return "()[]{}<>"[index ^ 1] + cluster.Substring(1);
        }
    }
}
