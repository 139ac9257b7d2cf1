/*
 * Upper limits on result counts for glossary and project searches.
 */
namespace VelnoBex.Data
{
    public class TMConstants
    {
        private TMConstants()
        { }

        public const int GlossarySearchMaxCount = 20;
        public const int ProjectSearchMaxCount = 100;
    }
}
