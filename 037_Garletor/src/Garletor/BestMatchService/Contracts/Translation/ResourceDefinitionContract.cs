namespace Garletor.BestMatchService.Contracts.Translation
{
    /// <summary>
    /// Represents the contract for resource definition.
    /// </summary>
    public class ResourceDefinitionContract
    {
        public string SystemId { get; set; }
        public string ResourceId { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// SelectedSettings is null until set; check it before reading the Can flags.
        /// </summary>
        public ResourceDefinitionSettingsContract SelectedSettings { get; set; }
    }

    /// <summary>
    /// Represents the contract for resource definition settings.
    /// </summary>
    public class ResourceDefinitionSettingsContract
    {
        public bool CanTranslate { get; set; }
        public bool CanUpdate { get; set; }
        public bool CanConcordance { get; set; }
        /// <summary>
        /// Plain int with no range check here; zero when unset.
        /// </summary>
        public int Penalty { get; set; }
    }
}
