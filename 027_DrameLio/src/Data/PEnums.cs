namespace DrameLio.Data
{
    /// <summary>Return codes handed back to the host (0 = done; DoNotRespond = this add-in has nothing to offer).</summary>
    public enum PEInterfaceErrors : uint
    {
        NoError = 0,
        DoNotRespond = 1
    }

    public enum PESearchType
    {
        PreTranslate = 0,
        FuzzyMatch,
        Concordance,
        Update
    }

    public enum PEMsgLogType
    {
        LogInfo = 0,
        LogWarning,
        LogError
    }

    public enum PETMState
    {
        Init = 0,
        Opened,
        Closed,
        Error
    }

    public enum PEUserType
    {
        PassoloUser = 0,
        WindowsUser,
        Other
    }

    /// <summary>Same order as the TM SDK's FieldValueType (values are cast between the two).</summary>
    public enum PEFieldValueType
    {
        Unknown = 0,
        SingleString,
        MultipleString,
        DateTime,
        SinglePicklist,
        MultiplePicklist,
        Integer
    }

    /// <summary>User fields are defined per TM; system fields exist in every TM.</summary>
    public enum PEFieldType
    {
        User = 0,
        System
    }

    /// <summary>Same order as the TM SDK's AtomicExpression.Operator (values are cast between the two).</summary>
    public enum PEOperator
    {
        Equal = 0,
        NotEqual,
        Greater,
        GreaterEqual,
        Smaller,
        SmallerEqual,
        Matches,
        Contains
    }

    public enum PELOperator
    {
        And = 0,
        Or
    }

    public enum PESearchMode
    {
        BestMatchesFromAll = 0,
        MatchesFromFirst
    }

    public enum PEServerAuthentication
    {
        GARLETOR = 0,
        Windows,
        Auth0
    }

    public enum PETranslationMemoryFileAccessMode
    {
        Administrator = 0,
        Maintenance,
        ReadWrite,
        ReadOnly
    }

    public enum TranslationMemoryType
    {
        File = 0,
        Server
    }
}
