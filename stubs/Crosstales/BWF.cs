// Stand-in for Crosstales Bad Word Filter: masks the words of the named sources with '*', whole words, any case.
// Each source is a word list, Sources/<name>.txt (one word a line) next to the program, loaded on first use.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Crosstales.BWF.Data;
using Crosstales.Common.Util;

namespace Crosstales.Common.Util
{
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        static T instance;
        public static T Instance => instance ??= new T();
    }
}

namespace Crosstales.BWF.Data
{
    public class Source
    {
        internal string name;
        internal string[] words;
    }
}

namespace Crosstales.BWF.Util
{
    static class SourceFiles
    {
        internal static Source[] Load()
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Crosstales", "Sources");
            return !Directory.Exists(dir) ? Array.Empty<Source>() : Directory.GetFiles(dir, "*.txt").Select(f => new Source
            {
                name = Path.GetFileNameWithoutExtension(f),
                words = File.ReadAllLines(f).Select(w => w.Trim()).Where(w => w.Length > 0).ToArray(),
            }).ToArray();
        }
    }
}

namespace Crosstales.BWF
{
    public class BWFManager : Singleton<BWFManager>
    {
        readonly Source[] sources = Util.SourceFiles.Load();

        // The mask is the game's ManagerMask (a [Flags] enum compiled with the game): All = 1 and BadWord = 2 let it replace.
        // No source names means every source.
        public string ReplaceAll<TMask>(string text, TMask mask, params string[] sourceNames) where TMask : struct, Enum
        {
            if (string.IsNullOrEmpty(text) || (Convert.ToInt32(mask) & 3) == 0) return text;
            var words = sources.Where(s => sourceNames == null || sourceNames.Length == 0 || sourceNames.Contains(s.name, StringComparer.OrdinalIgnoreCase))
                .SelectMany(s => s.words).ToHashSet(StringComparer.OrdinalIgnoreCase);
            return Regex.Replace(text, @"\w+", m => words.Contains(m.Value) ? new string('*', m.Length) : m.Value);
        }
    }
}
