/*
 * Pairs a filter expression string with a list of field contracts alongside it.
 */
using System.Collections.Generic;

namespace Garletor.BestMatchService.Contracts.Translation.V2
{
    public class FilterExpressionContract
    {
        public string Expression { get; set; }
        public IList<FieldContract> Fields { get; set; }
    }
}
