/*
 * Request body carrying an engine's origin and label.
 */
namespace Garletor.BestMatchService.Contracts.MTProxy.To
{
    public class CreateOrUpdateEngineRequest
    {
        public string Origin { get; set; }
        public string Label { get; set; }
    }
}
