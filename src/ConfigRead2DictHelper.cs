/*
 * Parses tab-separated text into a dictionary, one key and value per line.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ConfigRead2DictHelper
{
    /// <summary>
    /// 将读取出来的 string id \t param 格式字符串转为字典
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static Dictionary<string, string> Read(string text)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        // Splitting CRLF on both characters leaves empty entries, skipped below; a line lacking a
        // tab, or a repeated key, throws.
        string[] lines = text.Split(new char[] { '\n', '\r' });
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i] == string.Empty) continue;
            string[] fields = lines[i].Split(new char[] { '\t' });
            dict.Add(fields[0], fields[1]);
        }
        return dict;
    }
}
