// Stand-in for the host application's add-in API (Pass.AddIn.Core): return codes.
namespace Pass.AddIn.Core
{
    public static class PAIExitCode
    {
        public const int PAI_OK = 0;
        public const uint S_OK = 0;
    }

    public static class CPAIReturnValues
    {
        public const int RV_OK = 0;
        public const long RV_CANT_PARSE_FILE = 0x800400AC;
        public const int RV_NOT_INSTALLED = unchecked((int)0x80040072);
        public const int RV_NO_DATA = unchecked((int)0x80040073);
    }

    /// <summary>Return codes of a custom parser's ParseFile.</summary>
    public static class CPAIExitCodeCustomParser
    {
        public const long cpaiFinishedSuccessfully = 0;
        public const long cpaiFinishedWithErrors = 1;
        public const long cpaiFinishedWithoutInput = 2;
        public const long cpaiNoTranslation = 3;
    }

    public static class NetConstants
    {
        public const int PAIOK = 0;
    }
}

namespace Pass.AddIn.Core
{
    /// <summary>Parse action codes as 018 gets them from 017 (1 scan, 3 manage); transfer and multi-language by their use in 018.</summary>
    public static class CPConst
    {
        public const int ACT_SCAN = 1;
        public const int ACT_TRANSFER = 2;
        public const int ACT_MANAGE = 3;
        public const int ACT_MULTI = 4;
    }
}
