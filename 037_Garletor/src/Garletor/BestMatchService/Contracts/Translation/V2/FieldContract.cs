/*
 * Names a typed field and the list of string values it holds, as used inside a filter expression.
 */
using System.Collections.Generic;

namespace Garletor.BestMatchService.Contracts.Translation.V2
{
    public class FieldContract
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public IList<string> Values { get; set; }
    }
}
