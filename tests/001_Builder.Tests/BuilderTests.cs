using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using ReflectionHelper.Assembly;
using TargetBuildLib;
using Xunit;

public class BuilderTests
{
    static readonly string BinDir = Path.GetDirectoryName(new Uri(typeof(BuilderTests).Assembly.CodeBase).LocalPath);

    static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "builder-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Runs Builder.exe as its own program and returns what it printed.
    static string RunBuilder(params string[] args)
    {
        string arguments = "\"" + Path.Combine(BinDir, "Builder.exe") + "\"";
        foreach (string arg in args) arguments += " \"" + arg + "\"";
        ProcessStartInfo psi = new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
        psi.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (Process p = Process.Start(psi))
        {
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output.Replace("\r", "");
        }
    }

    static void WriteResources(string path, params string[] keyvalues)
    {
        using (ResourceWriter writer = new ResourceWriter(path))
            for (int i = 0; i < keyvalues.Length; i += 2) writer.AddResource(keyvalues[i], keyvalues[i + 1]);
    }

    static Hashtable ReadResources(string path)
    {
        Hashtable table = new Hashtable();
        using (ResourceReader reader = new ResourceReader(path))
            foreach (DictionaryEntry e in reader) table[e.Key] = e.Value;
        return table;
    }

    // A main assembly holding the neutral resource "App.Strings.resources", optionally carrying an
    // assembly attribute whose type lives in another assembly.
    static string MakeSourceAssembly(string dir, string name, CustomAttributeBuilder attribute)
    {
        AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name) { Version = new Version(1, 2, 0, 0) }, AssemblyBuilderAccess.Save, dir);
        ModuleBuilder mb = ab.DefineDynamicModule(name + ".dll", name + ".dll");
        IResourceWriter rw = mb.DefineResource("App.Strings.resources", "strings", ResourceAttributes.Public);
        rw.AddResource("Hello", "Hello");
        rw.AddResource("Bye", "Goodbye");
        if (attribute != null) ab.SetCustomAttribute(attribute);
        ab.Save(name + ".dll");
        return Path.Combine(dir, name + ".dll");
    }

    static string SaveBuildData(BuildData data, params string[] assemblypaths)
    {
        DotNetAssemblyManager.Definitions.Reset();
        foreach (string path in assemblypaths) DotNetAssemblyManager.Definitions.AddAssemblyPath(path);
        string file = data.Serialize();
        Assert.NotNull(file);
        return file;
    }

    [Fact]
    public void SingleResourceFileIsBuiltThroughTheBuilderProgram()
    {
        string dir = NewFolder();
        WriteResources(Path.Combine(dir, "a.resources"), "Hello", "Hallo");
        WriteResources(Path.Combine(dir, "b.resources"), "Bye", "Auf Wiedersehen");
        string target = Path.Combine(dir, "Strings.de.resources");
        BuildData data = new BuildData(Path.Combine(dir, "Strings.resources"), target, dir, 1031, false);
        data.AddResource("a.resources", "a.resources", false);
        data.AddResource("b.resources", "b.resources", false);
        DotNetAssemblyManager.Definitions.Reset();

        // 017's way: the build data is saved and Builder.exe builds the target.
        BuildResult result = new TargetBuilder().BuildTargetAssembly(data, DotNetCoreSupport.Common.DotNetVersion.Framework40);

        Assert.Null(result);
        Hashtable entries = ReadResources(target);
        Assert.Equal("Hallo", entries["Hello"]);
        Assert.Equal("Auf Wiedersehen", entries["Bye"]);
    }

    [Fact]
    public void SatelliteAssemblyIsLoadedByTheResourceManager()
    {
        string dir = NewFolder();
        string name = "SatSrc" + Guid.NewGuid().ToString("N");
        string source = MakeSourceAssembly(dir, name, null);
        string datadir = NewFolder();
        WriteResources(Path.Combine(datadir, "strings.de.resources"), "Hello", "Hallo", "Bye", "Goodbye");
        BuildData data = new BuildData(source, Path.Combine(dir, "de-DE", name + ".resources.dll"), datadir, 1031, false, true);
        data.AddResource("App.Strings.resources", "strings.de.resources", false);

        Assert.Equal("OK - Successfully generated target file\n", RunBuilder(SaveBuildData(data)));

        ResourceManager rm = new ResourceManager("App.Strings", Assembly.LoadFrom(source));
        CultureInfo de = new CultureInfo("de-DE");
        Assert.Equal("Hallo", rm.GetString("Hello", de));
        Assert.Equal("Goodbye", rm.GetString("Bye", de));
        // Only the differences from the source went into the satellite.
        ResourceSet satellite = rm.GetResourceSet(de, true, false);
        Assert.Equal("Hallo", satellite.GetString("Hello"));
        Assert.Null(satellite.GetString("Bye"));
    }

    [Fact]
    public void MissingOrUnreadableBuildDataIsReported()
    {
        string dir = NewFolder();
        Assert.Equal("Error - Parameter with path of builddata is missing\n", RunBuilder());
        Assert.Equal("Error - Cannot locate builddata file\n", RunBuilder(Path.Combine(dir, "none.$$$")));
        string broken = Path.Combine(dir, "__builddata.$$$");
        File.WriteAllText(broken, "not a build data file");
        Assert.Equal("Error - Failed to read builddata file\n", RunBuilder(broken));
    }

    [Fact]
    public void ReferencesOfTheSourceAreResolvedFromAsmPaths()
    {
        // The source carries an assembly attribute whose type lives in a folder of its own.
        string depdir = NewFolder();
        string depname = "Dep" + Guid.NewGuid().ToString("N");
        AssemblyBuilder dep = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(depname), AssemblyBuilderAccess.RunAndSave, depdir);
        ModuleBuilder depmodule = dep.DefineDynamicModule(depname + ".dll", depname + ".dll");
        TypeBuilder tb = depmodule.DefineType("MarkerAttribute", TypeAttributes.Public, typeof(Attribute));
        tb.DefineDefaultConstructor(MethodAttributes.Public);
        Type marker = tb.CreateType();
        dep.Save(depname + ".dll");

        string dir = NewFolder();
        string name = "SatSrc" + Guid.NewGuid().ToString("N");
        string source = MakeSourceAssembly(dir, name, new CustomAttributeBuilder(marker.GetConstructor(Type.EmptyTypes), new object[0]));
        string datadir = NewFolder();
        WriteResources(Path.Combine(datadir, "s.resources"), "Hello", "Hallo");
        BuildData data = new BuildData(source, Path.Combine(dir, "de-DE", name + ".resources.dll"), datadir, 1031, false, false);
        data.AddResource("App.Strings.resources", "s.resources", false);

        // Without the folder the attribute's assembly cannot be found (Mono prints a warning first).
        Assert.Contains("Error - Failed to generate target file\n", RunBuilder(SaveBuildData(data)));
        Assert.Equal("OK - Successfully generated target file\n", RunBuilder(SaveBuildData(data, depdir)));
    }
}
