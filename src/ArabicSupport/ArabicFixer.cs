/*
 * Prepares Arabic strings for display by passing each line to ArabicFixerTool.FixLine. The
 * one-argument overload hides tashkeel and uses Hindu digits. The rtl overload fixes only runs of
 * non-Latin words. The three-argument overload sets the tool's flags and splits the text on
 * newlines.
 */
using UnityEngine;
using System;

namespace ArabicSupport {
  public class ArabicFixer {

    public static string Fix (string str) {
      return Fix (str, false, true);
    }

    public static string Fix (string str, bool rtl) {
      if (rtl)
        return Fix (str);


      string[] words = str.Split (' ');
      string line = string.Empty;
      string buffer = string.Empty;
      foreach (string word in words) {

        // An empty word, from a double or an outer space, has no middle: it joins the buffer as a
        // plain space.
        char mid = word.Length == 0 ? ' ' : word.ToLower () [word.Length / 2];
        // The middle letter decides: one with a lowercase form marks a Latin word, which is kept
        // unchanged after the pending buffer is fixed.
        if (char.IsLower (mid)) {
          line += Fix (buffer) + word + " ";
          buffer = string.Empty;
          continue;
        }

        buffer += word + " ";
      }

      if (buffer != string.Empty)
        line += Fix (buffer);

      return line;
    }
    public static string Fix (string str, bool showTashkeel, bool useHinduNumbers) {
      // These flags are static, so they affect every later FixLine call until they are set again.
      ArabicFixerTool.showTashkeel = showTashkeel;
      ArabicFixerTool.useHinduNumbers = useHinduNumbers;

      // A bare newline character is turned into the platform newline so that the split below finds
      // it.
      if (str.Contains ("\n"))
        str = str.Replace ("\n", Environment.NewLine);

      if (str.Contains (Environment.NewLine)) {
        string[] stringSeparators = new string[] { Environment.NewLine };
        var lines = str.Split (stringSeparators, StringSplitOptions.None);
        if (lines.Length == 0) return ArabicFixerTool.FixLine (str);
        if (lines.Length == 1) return ArabicFixerTool.FixLine (str);
        string line = ArabicFixerTool.FixLine (lines[0]);

        int i = 1;
        if (lines.Length > 1) {
          for (; i < lines.Length; ++i) {
            line += Environment.NewLine + ArabicFixerTool.FixLine (lines[i]);
          }
        }

        return line;
      } else
        return ArabicFixerTool.FixLine (str);
    }
  }
}
