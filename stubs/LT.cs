// Stand-in for the Torrimex.Toolkit.LanguageTranslation library, which can't be had here.
// It translates nothing: every text is returned in the source language.
namespace Torrimex.Toolkit.LanguageTranslation
{
    /// <summary>
    /// Language translation.
    /// </summary>
    public static class LT
    {
        /// <summary>
        /// The text shown where there is no value.
        /// </summary>
        public static string NoValue
        {
            get { return "---"; }
        }

        /// <summary>
        /// The translation of a text; in the source language, the text itself.
        /// </summary>
        public static string Get(string text)
        {
            return text;
        }
    }
}
