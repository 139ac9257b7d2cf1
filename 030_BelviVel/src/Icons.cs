namespace BelviVel
{
    /// <summary>
    /// The add-in's icons, embedded as .ico files in the Icons folder beside this class.
    /// </summary>
    internal class Icons
    {
        internal static System.Drawing.Icon android => Load("android");
        internal static System.Drawing.Icon oldJava => Load("oldJava");
        internal static System.Drawing.Icon newJava => Load("newJava");
        internal static System.Drawing.Icon project => Load("project");
        internal static System.Drawing.Icon signing => Load("signing");

        private static System.Drawing.Icon Load(string name)
        {
            return new System.Drawing.Icon(typeof(Icons).Assembly.GetManifestResourceStream("BelviVel.Icons." + name + ".ico"));
        }
    }
}
