/*
 * Read-only view of the service settings, implemented by BestMatchServiceSettings.
 */
namespace WelroVex.Configuration
{
    public interface IBestMatchServiceSettings
    {
        string ApplicationKey { get; }
        string ClientId { get; }
        string Audience { get; }
        string ApplicationInstanceID { get; }
    }
}
