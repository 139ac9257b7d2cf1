// Stand-in for the host automation library's PlDataExchange (dialog data exchange helper); no member is called.
namespace PassLib
{
    public class PlDataExchange
    {
    }
}
