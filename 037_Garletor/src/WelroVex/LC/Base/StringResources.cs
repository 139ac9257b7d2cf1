namespace WelroVex.LC.Base
{
    /// <summary>Labels of the cloud engine types.</summary>
    internal static class StringResources
    {
        public const string BaselineEngineLabel = "Baseline";
        public const string CustomEngineLabel = "Custom";
        public const string VerticalEngineLabel = "Vertical";
        public const string AdaptiveEngineLabel = "Adaptive";
        public const string NeuralEngineLabel = "Neural";
        public const string NeuralMachineTranslationLabel = "NMT";
        public const string LC_Authentication_Registration_Not_Complete = "The registration of this user is not complete. Finish it on the cloud's web site, then sign in again.";
        public const string LC_Authentication_User_Not_Linked_To_OOS = "This user is not linked to an account.";
        public const string LC_Authentication_User_Not_Linked_To_Multiple_OOS = "This user is linked to too many accounts. Contact support.";
        public const string FailedToOpenWebPage = "The web page could not be opened.";
        public const string FailedToStartVideo_Title = "Auto Translation";
    }
}
