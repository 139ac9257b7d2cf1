/*
 * Holds one interface GUID and four server class GUIDs as string constants; const values are
 * copied into each using assembly at compile time, so changing one means rebuilding those
 * assemblies.
 */
using DotNetCoreSupport.Common;
using System.Reflection.Emit;
using Pass.BamlParser;

// GUID values for the server interface
// and each helper class
internal sealed class DotNetCoreSupportContract
{
    public const  string ServerInterface = "6B37DBA5-C681-4512-8861-16A41CF20774";
    
    public const string ServerClass6 = "89A21249-03A3-4A8F-9F41-D4CA12B8044D";

    public const string ServerClass7 = "717938FA-9796-4823-8776-5E67527041BC";

    public const string ServerClass8 = "8AD12CF8-AC4A-452F-84DC-205A272465FE";

    public const string ServerClass9 = "9987877B-F53C-48A2-901D-884710671E58";
};
