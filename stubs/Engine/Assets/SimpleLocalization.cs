// Stand-in for the Simple Localization asset: a CSV table in Resources (a key column, then one
// column per language, named in the header row).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Assets.SimpleLocalization
{
    public static class LocalizationManager
    {
        static readonly Dictionary<string, Dictionary<string, string>> table = new Dictionary<string, Dictionary<string, string>>();
        public static string Language = "English";

        public static void Read(string path)
        {
            table.Clear();
            var lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path + ".csv"))
                .Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).ToArray();
            for (int col = 1; col < lines[0].Length; col++)
                table[lines[0][col].Trim()] = lines.Skip(1).ToDictionary(r => r[0].Trim(), r => r[col].Trim());
        }

        /// <summary>The key itself when the table has no translation.</summary>
        public static string Localize(string key) =>
            table.TryGetValue(Language, out var words) && words.TryGetValue(key, out var word) ? word : key;
    }
}
