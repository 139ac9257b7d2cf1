/*
 * Holds one complete PTX tag string, begin and end markers included, fixed at construction.
 */
namespace DrameLio.Tagging
{
    public class PTXTag
    {
        private readonly string _tagString = string.Empty;

        public PTXTag(string tagString)
        {
            _tagString = tagString;
        }

        public string TagString
        {
            get { return _tagString; }
        }
    }
}
