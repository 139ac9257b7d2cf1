using System.Security.Authentication;

namespace Garletor.BestMatchService.Common
{
    /// <summary>
    /// Declares no members, so it carries no behaviour of its own.
    /// </summary>
    public class TaskHelper
    {
    }
}
