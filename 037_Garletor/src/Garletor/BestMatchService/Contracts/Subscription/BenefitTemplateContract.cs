/*
 * Describes one benefit of a package template, with its name, description, unit specification,
 * quota and quota type, unit price and reference id, as plain settable properties.
 */
namespace Garletor.BestMatchService.Contracts.Subscription
{
    /// <summary>
    /// Represents the contract for benefit template.
    /// </summary>
    public class BenefitTemplateContract
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string UnitSpecification { get; set; }
        public long Quota { get; set; }
        public string QuotaType { get; set; }
        public double UnitPrice { get; set; }
        public string ReferenceId { get; set; }
    }
}
