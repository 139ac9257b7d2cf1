using System;
using System.IO;
using Garletor.Common.Licensing.Provider.Core;
using Garletor.Passolo.Licensing;
using Xunit;

public unsafe class BridgeTests
{
    static void Put(char* field, string text)
    {
        for (int i = 0; i < text.Length; i++)
            field[i] = text[i];
        field[text.Length] = '\0';
    }

    // The native host's sequence: connect, ask, return the licence. The stand-in server refuses.
    [Fact]
    public void EveryQueryIsRefusedWithoutALicenceServer()
    {
        var data = new PSLLICENSE_CONNECT_DATA();
        data.ConnectType = PSLLICENSE_CONNECT_TYPE.PSLLICENSE_CONNECT_ACTIVATE_LICENSE;
        Put(data.ApplicationName, "Passolo");
        Put(data.ProductList, @"Software\Passolo\License");
        Put(data.HelpFile, "passolo.chm");
        var service = new QuarovioLicenseService();
        service.Start(&data);

        Assert.Equal("passolo.chm", service.HelpFilePath);
        Assert.False(service.IsLicensed());
        Assert.False(service.IsModuleActive(Module1.PSLLICENSE_MODULE_DOTNET));
        Assert.False(service.IsEdition((int)ELicenseEdition.Professional));
        Assert.False(service.IsEssential());
        Assert.Equal(LicenseStatus.NotLicensed, service.GetStatus());
        Assert.Equal(LicenseMode.None, service.GetMode());
        Assert.Equal(DateTime.MaxValue, service.GetExpirationDate());
        Assert.True(service.ReturnLicense(true));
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
