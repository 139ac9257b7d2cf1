using System;
using System.IO;
using Garletor.Common.Licensing.Provider.Core;
using Garletor.Passolo.Licensing;
using Xunit;

public unsafe class BridgeTests
{
    // The host's sequence (PassHost `license`): connect, ask, return the licence. The stand-in server refuses.
    [Fact]
    public void EveryQueryIsRefusedWithoutALicenceServer()
    {
        var output = new StringWriter();
        var host = new PassHost.Host { Out = output };

        Assert.Equal(0, PassHost.Program.Run(host, new[] { "license" }));

        string text = output.ToString();
        Assert.Contains("licensed\tFalse", text);
        Assert.Contains("module 0x02\tFalse", text);
        Assert.Contains("edition Professional\tFalse", text);
        Assert.Contains("essential\tFalse", text);
        Assert.Contains("status\tNotLicensed", text);
        Assert.Contains("mode\tNone", text);
        Assert.Contains("expires\t9999-12-31", text);
        Assert.Contains("command-line licence\t(none)", text);
        Assert.Contains("returned\tTrue", text);
        Assert.DoesNotContain("\tTrue", text.Replace("returned\tTrue", ""));
    }

    [Fact]
    public void MissingCommandLineLicenceLeavesAnEmptyText()
    {
        string file = Path.GetDirectoryName(typeof(QuarovioCmdLicense).Assembly.Location) + "\\" + "pslcmd.dat";
        File.Delete(file);
        var info = new PSLLICENSE_INFO();
        *(char*)&info = 'x';

        Assert.False(new QuarovioLicenseService().CheckCmdLicense(&info));
        Assert.Equal('\0', *(char*)&info);
    }

    [Fact]
    public void HostModuleBitsMapToLicenceFeatures()
    {
        Assert.Equal((int)LicenseFeature.FeatureDelphi, Module1.PassoloModuleToLicenseProviderFeature(Module1.PSLLICENSE_MODULE_DELPHI));
        Assert.Equal((int)LicenseFeature.FeatureJava, Module1.PassoloModuleToLicenseProviderFeature(Module1.PSLLICENSE_MODULE_JAVA));
        Assert.Equal((int)LicenseFeature.FeatureCloud, Module1.PassoloModuleToLicenseProviderFeature(Module1.PSLLICENSE_MODULE_CLOUD));
        // Two bits at once or none are no module.
        Assert.Equal(0, Module1.PassoloModuleToLicenseProviderFeature(Module1.PSLLICENSE_MODULE_DELPHI | Module1.PSLLICENSE_MODULE_JAVA));
        Assert.Equal(0, Module1.PassoloModuleToLicenseProviderFeature(0));
    }

    [Fact]
    public void OnlyASingleEditionHasAName()
    {
        Assert.Equal("Team Edition (5)", Module1.PassoloEditionName((int)ELicenseEdition.Team5));
        Assert.Equal("Translator Edition", Module1.PassoloEditionName((int)ELicenseEdition.TranslatorCounted));
        Assert.Equal("", Module1.PassoloEditionName((int)(ELicenseEdition.Professional | ELicenseEdition.Team5)));
        Assert.Equal("", Module1.PassoloEditionName(0));
    }

    [Fact]
    public void BoundedCopyCutsToTheBufferOrEmptiesIt()
    {
        char* dest = stackalloc char[4];
        fixed (char* src = "abcdef")
        {
            Assert.Equal(Module1.STRUNCATE, Module1.wcsncpy_s(dest, 4, src, Module1._TRUNCATE));
            Assert.Equal("abc", new string(dest));
            Assert.Equal(0, Module1.wcsncpy_s(dest, 4, src, 2));
            Assert.Equal("ab", new string(dest));
            Assert.Equal(Module1.ERANGE, Module1.wcsncpy_s(dest, 4, src, 5));
            Assert.Equal("", new string(dest));
        }
    }
}
