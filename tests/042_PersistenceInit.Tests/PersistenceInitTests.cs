using System;
using System.IO;
using System.Reflection;
using Xunit;

public class PersistenceInitTests
{
    [Fact]
    public void MainReportsTheRefusedCreationAndItsErrorInfo()
    {
        MethodInfo main = Assembly.Load("PersistenceInit").GetType("PersistenceInit.Program")
            .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
        TextWriter saved = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            main.Invoke(null, new object[] { new string[0] });
        }
        finally
        {
            Console.SetOut(saved);
        }

        string text = output.ToString();
        Assert.Contains(" Failed with status 3", text);
        Assert.Contains("Getting Persistence Info", text);
        Assert.Contains("persistence not created, status 3", text);
        Assert.EndsWith("Clean up was successful\n" + Environment.NewLine, text);
    }
}
