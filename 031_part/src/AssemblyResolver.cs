using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

class AssemblyResolver
{
    public string Path {
    	get { return path_; }
    }

    public
    	AssemblyResolver(string path)
    {
        path_ = path;
    }

    public
    	Assembly ResolveHandler(object sender, ResolveEventArgs args)
    {
        int comma = args.Name.IndexOf(',');
        string fn = comma >= 0 ? args.Name.Substring(0, comma) : args.Name;
		string foundAssemblyName = System.IO.Path.Combine(path_, fn + ".dll");
		if (File.Exists(foundAssemblyName))
		{
			Assembly a = Assembly.LoadFile(foundAssemblyName);
			GC.KeepAlive(this);
			return a;
		}
		GC.KeepAlive(this);
		// Returning null tells the runtime this handler could not supply the assembly.
		return null;
    }
	private string path_;
}
