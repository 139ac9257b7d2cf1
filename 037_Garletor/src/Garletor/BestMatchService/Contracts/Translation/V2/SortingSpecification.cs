/*
 * Describes sorting as a list of criteria, each a field name with a direction string.
 */
using System.Collections.Generic;

namespace Garletor.BestMatchService.Contracts.Translation.V2
{
    public class SortCriteria
    {
        public string FieldName { get; set; }
        public string Direction { get; set; }
    }

    public class SortingSpecification
    {
        public List<SortCriteria> Criteria { get; set; }
    }
}
