namespace DnDotNet.Checks.WFChecks
{
    /// <summary>
    /// This class is used to get resourceItems for the translation
    /// </summary>
    class ResourceItem
    {
        public ResourceItem()
        {
        }

        /// <summary>
        /// Set the toolstripmenuitemId of the resource
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Set the source tooltiptext,text... of the toolstrip menu item
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Set the tooltiptext,text... for the target language of the current toolstrip menu item
        /// </summary>
        public string Target { get; set; }
    }
}
