namespace Garletor.Passolo.Licensing.Properties
{
    /// <summary>
    /// Strongly typed access to the edition names in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Garletor.Passolo.Licensing.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string strProfessionalEdition
        {
            get { return ResourceManager.GetString("strProfessionalEdition", Culture); }
        }

        internal static string strTeamUnlimitedEdition
        {
            get { return ResourceManager.GetString("strTeamUnlimitedEdition", Culture); }
        }

        internal static string strCollaborationEdition
        {
            get { return ResourceManager.GetString("strCollaborationEdition", Culture); }
        }

        internal static string strUniversityEdition
        {
            get { return ResourceManager.GetString("strUniversityEdition", Culture); }
        }
    }
}
