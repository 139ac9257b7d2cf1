/*
 * Reads and regenerates resources for a file whose name, action code, callback and data pointers
 * are held in native-pointer fields. ParseFile first derives a language from the file name, then
 * either checks the file (action 0) or passes the action to UpdateGenerate. Messages come from a
 * string table embedded in the assembly that contains __thisassembly. ExpandWithTargetLanguage
 * builds localized resource names from TargetLanguage, which is taken as a Windows culture
 * identifier.
 */
using PASSOLO.DotNetSupport;
using PASSOLO.DotNetSupport.Tools;
using System;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;

using Diagnostics = System.Diagnostics;
using StringCollection = System.Collections.Specialized.StringCollection;

internal partial class NetParser
{
    // Fields
    private unsafe char* FileName;
    private int Action;
    private unsafe void* CallBackPtr;
    private unsafe void* DataPtr;
    private unsafe IPAICustomFile* CustomFile;
    private unsafe IPAIApplicationTools* AppTools;
    private Frameworks WhichFramework;
    private string Error;
    private string MissingAssembly;
    private string FullMissingAssembly;
    private string TargetFileName;
    private string DependantFramework;
    private StringCollection AssemblyPathes;
    private int TargetLanguage;
    private int LangRTL;
    private uint ParseLang;
    private IResourceWriter IResWriter;
    private Assembly Ass;
    private AssemblyBuilder AssBuilder;
    private ModuleBuilder Module;
    private ResourceManager StringTable;
    public AppDomain appdomain2;
    public int IsResX;

    // Implementation
    private unsafe string GetManagedString(char* id)
    {
        // The id must point to a null-terminated string. ResourceManager.GetString returns null
        // for an unknown key, and that is turned into an empty string.
        string managedString = StringTable.GetString(new string(id));
        if (managedString == null)
        {
            GC.KeepAlive(this);
            return "";
        }
        return managedString;
    }

    private string ExpandWithTargetLanguage(string name)
    {
        // For example, TargetLanguage 1031 gives the culture name "de-DE".
        var cultureInfo = new CultureInfo(TargetLanguage);
        var lastDot = name.LastIndexOf('.');
        
        if (lastDot < 0)
        {
            // A name without a dot gets the culture appended, so "Form1" becomes "Form1.de-DE".
            var result = name + "." + cultureInfo.Name;
            GC.KeepAlive(this);
            return result;
        }

        if (GetLangID(name) == 0)
        {
            // With GetLangID returning 0, the culture is inserted before the last extension, so
            // "Form1.resources" becomes "Form1.de-DE.resources".
            var result = name.Substring(0, lastDot + 1) + cultureInfo.Name + name.Substring(lastDot);
            GC.KeepAlive(this);
            return result;
        }

        // Otherwise the segment between the last two dots is treated as an existing language tag
        // and replaced, so "Form1.fr.resources" becomes "Form1.de-DE.resources".
        var secondDot = name.Substring(0, lastDot).LastIndexOf('.');
        if (secondDot < 0)
        {
            // With only one dot, the culture is inserted rather than replacing anything.
            var result = name.Substring(0, lastDot + 1) + cultureInfo.Name + name.Substring(lastDot);
            GC.KeepAlive(this);
            return result;
        }

        var finalResult = name.Substring(0, secondDot + 1) + cultureInfo.Name + name.Substring(lastDot);
        GC.KeepAlive(this);
        return finalResult;
    }

    private void CloseFile()
    {
        if (Ass != null)
        {
            Ass = null;
        }
    }

    // Constructor
    public NetParser()
    {
        Ass = null;
        // The typeof expression on __thisassembly locates the assembly that holds the
        // DelphiDll8.StringTable resources.
        StringTable = new ResourceManager("DelphiDll8.StringTable", typeof(__thisassembly).Assembly);
        GC.KeepAlive(this);
    }

    // Public Methods
    public unsafe int ParseFile()
    {
        int result = 0;
        // ParseLang is set for every action, before any branch.
        ParseLang = (uint)GetLangID(new string(FileName));
        
        if (Action == 0)
        {
            result = CheckValidSourceFile();
        }

        // Action 0 matches no case, so it returns the check result. Actions other than 0, 1 to 4,
        // 98 and 99 return 0 without doing any work.
        switch (Action)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 98:
            case 99:
                result = UpdateGenerate(Action);
                break;
        }

        return result;
    }

    public int CheckValidSourceFile()
    {
        // CheckFile runs only when OpenFile returns 0 and reports no missing assembly. Whenever a
        // missing assembly is recorded by either call, the result is forced to 0. Otherwise a
        // nonzero result is passed on as it is.
        int result = OpenFile(null);
        
        if (result == 0 && MissingAssembly == null)
        {
            result = CheckFile();
            if (MissingAssembly != null)
            {
                result = 0;
            }
        }
        else if (MissingAssembly != null)
        {
            result = 0;
        }

        // Runs on every path, so the loaded assembly reference is always dropped before returning.
        CloseFile();
        return result;
    }

    /// <summary>
    /// Error starts as null and is returned unchanged.
    /// </summary>
    public string GetError() => Error;
}
