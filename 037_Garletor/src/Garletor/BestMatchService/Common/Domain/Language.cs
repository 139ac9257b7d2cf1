/*
 * Holds a language's culture name, English and display names and an optional image. Equality and
 * hashing use the culture name alone, so two instances for the same culture match in sets and
 * dictionaries.
 */
namespace Garletor.BestMatchService.Common.Domain
{
    public class Language
    {
        public string Id { get; set; }
        public string CultureName { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public System.Drawing.Image Image { get; set; }

        public Language()
        {
        }
        
        /// <summary>
        /// Copies the names from a core globalization language; Id is left unset and Image null.
        /// </summary>
        public Language(Garletor.Core.Globalization.Language language)
        {
            CultureName = language.CultureInfo.Name;
            Name = language.EnglishName;
            FullName = language.DisplayName;
            Image = null;
        }

        public override bool Equals(object obj)
        {
            var language = obj as Language;

            // Any object that is not a Language, including null, compares unequal. This instance's
            // CultureName must be non-null.
            return language != null && CultureName.Equals(language.CultureName);
        }

        public override int GetHashCode()
        {
            return CultureName.GetHashCode();
        }
    }
}
