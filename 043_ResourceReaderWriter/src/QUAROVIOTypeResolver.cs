/*
 * Type-resolution service for ResXResourceReader and ResXDataNode. It resolves type names through
 * DotNetHelper, clears _ReadingIssue at the start of each lookup, and sets it to any name it fails
 * to resolve. ResXReader reads ReadingIssue after each value to decide whether to record a
 * MissingType issue.
 */
using System;
using System.Reflection;
using DnDotNet.ReflectionHelper;
using ReflectionHelper;

namespace ResourceReaderWriter;

internal class QUAROVIOTypeResolver : System.ComponentModel.Design.ITypeResolutionService
{
    public QUAROVIOTypeResolver(ref string issue)
    {
        _ReadingIssue = issue;
    }

    public Assembly GetAssembly(AssemblyName name)
    {
        _ReadingIssue = null;
        return Assembly.Load(name);
    }

    /// <summary>
    /// throwOnError is ignored. A load failure surfaces from Assembly.Load, and the explicit throw
    /// covers a null result.
    /// </summary>
    public Assembly GetAssembly(AssemblyName name, bool throwOnError)
    {
        _ReadingIssue = null;
        var ret = GetAssembly(name);
        if (ret != null)
            return ret;
        
        throw new Exception("Cannot load Assembly");
    }

    public string GetPathOfAssembly(AssemblyName name)
    {
        return null;
    }

    public Type GetType(string name)
    {
        _ReadingIssue = null;
        var type = DotNetHelper.GetDotNetTypeFullyQualified(name) as DotNetCoreSupport.Common.DotNetType;
        var ret = type?.GetTypeValue() ?? null;
        if (ret == null)
            _ReadingIssue = name;
        return ret;
    }

    public Type GetType(string name, bool throwOnError)
    {
        _ReadingIssue = null;
        // Names carrying both this version marker and ", System.CF." are refused outright.
        if (name.IndexOf(", Version=7.0.5000.0, ") >= 0
            && name.IndexOf(", System.CF.") >= 0)
        {
            throw new Exception("Compact Framework 1.1 resx file are not supported");
        }

        // A name with exactly one comma, such as "Ns.T, Asm", is recorded as unresolved and
        // throws. A name that also carries version and culture parts goes on to the lookup.
        if (name != null && name.Split(',').Length == 2)
        {
            _ReadingIssue = name;
            throw new Exception(string.Format("Unresolved Type: \"{0}\".\n", name) +
                                "Please provide the reference files required for this Resx file.\n" +
                                "Please make sure that required DotNet framework version is available on your machine.\n");
        }

        var ret = GetType(name);
        if (ret == null)
            _ReadingIssue = name;
        return ret;
    }

    public Type GetType(string name, bool throwOnError, bool ignoreCase)
    {
        // ignoreCase is not used; the lookup is the same as the two-argument overload.
        return GetType(name, throwOnError);
    }

    public void ReferenceAssembly(AssemblyName name)
    {
    }

    private string _ReadingIssue;

    /// <summary>
    /// The type name the last lookup could not resolve (null: it was resolved). The constructor's
    /// ref parameter is only copied, so the reader asks here.
    /// </summary>
    public string ReadingIssue => _ReadingIssue;
}
