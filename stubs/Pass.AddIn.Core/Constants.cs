// Stand-in for the host application's add-in API (Pass.AddIn.Core): return codes.
namespace Pass.AddIn.Core
{
    public static class PAIExitCode
    {
        public const int PAI_OK = 0;
        public const uint S_OK = 0;
    }
}
