/*
 * Job that carries request data plus the providers to search.
 */
namespace VelnoBex.Interfaces
{
    public interface ITMSearchJob :ITMJob
    {
        ITMReqData ReqData { get; }
        ITranslationProviders Providers { get; set; }
    }
}
