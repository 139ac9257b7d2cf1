/*
 * Names a penalty type and its integer malus.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Garletor.BestMatchService.Contracts.Translation.V2
{
    public class PenaltyContract
    {
        /// <summary>
        /// Populate sets Malus to its DefaultValue of 0 when the JSON omits it.
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Malus { get; set; }
        public string PenaltyType { get; set; }
    }
}
