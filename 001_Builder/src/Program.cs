/*
 * Reads one build-data file and produces a target from it, either as a single resource file or as
 * an assembly built in three steps. A null BuildResult means success. A non-null result or a
 * thrown exception is printed to the console together with its inner message.
 */
using System;
using System.IO;

using TargetBuildLib;

namespace Builder
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // Exactly one argument, the build-data path, is accepted; any other count prints
                // an error and exits without building.
                if (args.Length != 1)
                {
                    System.Console.WriteLine("Error - Parameter with path of builddata is missing");
                    return;
                }
                string filename = args[0];
                if (!File.Exists(filename))
                {
                    System.Console.WriteLine("Error - Cannot locate builddata file");
                    return;
                }
                BuildData data = BuildData.LoadBuildData(filename);
                if (data == null)
                {
                    System.Console.WriteLine("Error - Failed to read builddata file");
                    return;
                }
                BuildResult result = null;
                TargetBuilder builder = new TargetBuilder();
                if (data.IsSingleResourceFile)
                {
                    result = builder.CreateSingleResourceFile(data);
                }
                else
                {
                    // The helper hooks the current domain's resolve events, so it is created and
                    // given the build data's folders before CreateAssembly can trigger assembly
                    // loads.
                    AssemblyResolvingHelper AsmHelper = new AssemblyResolvingHelper();
                    AsmHelper.AssemblyPaths = data.AsmPaths;

                    result = builder.CreateAssembly(data);
                    // Each later step runs only while the previous one returned null, so the first
                    // failing step's result is the one reported.
                    if (result == null)
                    {
                        result = builder.AddResources(data, data.WriteDifferences);
                    }
                    if (result == null)
                    {
                        result = builder.CloseAssembly(data);
                    }
                }
                if (result == null)
                {
                    System.Console.WriteLine("OK - Successfully generated target file");
                }
                else
                {
                    System.Console.WriteLine("Error - Failed to generate target file");
                    System.Console.WriteLine(result.ExceptionMessage);
                    if (result.InnerExceptionMessage != null)
                    {
                        System.Console.WriteLine(result.InnerExceptionMessage);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions not turned into a BuildResult are reported here in the same format as
                // a failed step.
                System.Console.WriteLine("Error - Failed to generate target file");
                System.Console.WriteLine(ex.Message);
                if (ex.InnerException != null)
                {
                    System.Console.WriteLine(ex.InnerException.Message);
                }
            }
        }
    }
}
