// Stand-in for part of the Quasar engine: localisation (Quasar.Language). No string tables ship, so
// every key translates to itself.
namespace Quasar.Language
{
    public static class LanguageExtender
    {
        public static string Translate(this string key)
        {
            return key;
        }
    }

    public static class LanguageManager
    {
        public static TextTable Texts { get; } = new TextTable();

        /// <summary>Looks up a text by key; gives the key itself.</summary>
        public sealed class TextTable
        {
            public string this[string key]
            {
                get { return key; }
            }
        }
    }
}
