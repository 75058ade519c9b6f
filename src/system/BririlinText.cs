/*
 * Turns a source string into display text. The Language lookup comes first. When that returns the
 * text unchanged and the language is not Japanese, the text is matched against a local table using
 * <br> in place of line breaks. The overloads translate first and then substitute an argument with
 * StringUtil.Replace.
 */
using System;
using java.lang;
using bririlin.unity.ad;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using form;
using system.billing;
using system.billing.ui;

namespace system
{
    public class BririlinText
    {
        public BririlinText()
        {
        }

        /// <summary>
        /// Each row holds the source text at index 0 and its replacement at index 1.
        /// </summary>
        private static string[][] TRANSLATE_TABLE = {};

        /// <summary>
        /// Set after the first non-Japanese fallback lookup has rewritten the table's line breaks,
        /// so that rewrite happens once.
        /// </summary>
        private static bool convertTranslateTable_ = false;

        public static string LT(string text)
        {
            // A Language result that differs from the input wins at once.
            string tt = Language.TranslateText(text, true);
            if (tt != text)
            {
                return tt;
            }

            if (Language.Japanese())
            {
                return text;
            }

            if (!convertTranslateTable_)
            {
                for (int t = 0; t < TRANSLATE_TABLE.Length; t++)
                {
                    for (int i = 0; i < TRANSLATE_TABLE[t].Length; i++)
                    {
                        TRANSLATE_TABLE[t][i] = StringUtil.Replace(TRANSLATE_TABLE[t][i], "\n", "<br>");
                    }
                }
                convertTranslateTable_ = true;
            }

            // The input gets the same newline-to-<br> rewrite as the table; rows shorter than two
            // entries are skipped, and with no match the original text, newlines intact, is
            // returned.
            string temp_text = StringUtil.Replace(text, "\n", "<br>");
            int j = 1;
            for (int t = 0; t < TRANSLATE_TABLE.Length; t++)
            {
                if (j < TRANSLATE_TABLE[t].Length && TRANSLATE_TABLE[t][0].Equals(temp_text))
                {
                    return TRANSLATE_TABLE[t][j];
                }
            }

            return text;
        }

        public static string LT(string text, string arg)
        {
            return StringUtil.Replace(LT(text), arg);
        }

        public static string LT(string text, int arg)
        {
            return StringUtil.Replace(LT(text), JString.ValueOf(arg));
        }
    }
}
