/*
 * Describes a server's connection settings (address, port, SSL requirement, authentication mode,
 * credentials, prompt flag and status text) plus a method returning them as a Uri.
 */
using DrameLio.Data;
using System;

namespace DrameLio.Contracts
{
    public interface ISDLServerInfo : IBaseSetupVersion
    {
        string Address { get; set; }
        int Port { get; set; }
        bool RequiredSSL { get; set; }
        PEServerAuthentication Authentication { get; set; }
        string User { get; set; }
        string Password { get; set; }
        bool PromptAgain { get; set; }
        string Status { get; set; }
        Uri GetUri();
    }
}
