namespace Pass.BamlParser
{
    /// <summary>
    /// Interface for resolving localizablity of parser property.
    /// </summary>
    interface ILocalizabilityResolver
    {
        /// <summary>
        /// Must be called before the properties are read; they reflect only the latest request.
        /// </summary>
        void InitializeRequest(Element parent, Property property);

        /// <summary>
        /// Get localizability
        /// </summary>
        bool IsLocalizable
        { 
            get;
        }

        /// <summary>
        /// Get textability
        /// </summary>
        bool IsTextual
        {
            get;
        }
    }
}
