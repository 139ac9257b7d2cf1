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
    }
}
