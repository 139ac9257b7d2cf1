/*
 * Lists three on/off features of a translation engine; each is false when unset.
 */
namespace Garletor.BestMatchService.Contracts.Translation
{
    public class EngineFeaturesContract
    {
        public bool UpdateEnabled { get; set; }
        public bool SelfTrained { get; set; }
        public bool TrustSCoreEnabled { get; set; }
    }
}
