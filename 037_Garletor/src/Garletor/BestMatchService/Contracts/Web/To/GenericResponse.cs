/*
 * Response body that reports only whether the call succeeded.
 */
namespace Garletor.BestMatchService.Contracts.Web.To
{
    public class GenericResponse
    {
        public bool Success { get; set; }
    }
}
