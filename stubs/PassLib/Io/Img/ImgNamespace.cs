// Stand-in for the host automation library's image namespace (PassLib.Io.Img), which 029's ResourceHandler
// imports but whose types it does not call: the namespace only.
namespace PassLib.Io.Img
{
    internal static class ImgNamespace
    {
    }
}
