/*
 * Pairs two values of any types in settable First and Second; the parameterless constructor leaves
 * both at default.
 */
namespace Pass.BamlParser
{
    class Set<TFirst, TSecond>
    {
        public Set()
        {
        }

        public Set(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; set; }
        public TSecond Second { get; set; }
    }
}
