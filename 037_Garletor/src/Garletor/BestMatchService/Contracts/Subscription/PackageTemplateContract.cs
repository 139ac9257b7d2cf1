/*
 * Describes a subscription package template with setup fee, billing amount and floor, trial days,
 * validity dates, benefit templates, external apps, subscriber count and status flags; every
 * property is plainly settable.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Garletor.BestMatchService.Contracts.Subscription
{
    /// <summary>
    /// Represents the contract for package template.
    /// </summary>
    public class PackageTemplateContract
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public double SetupFee { get; set; }
        public double BillingAmount { get; set; }
        public double BillingFloor { get; set; }
        public IList<BenefitTemplateContract> BenefitTemplates { get; set; }
        /// <summary>
        /// ExternalApps is a non-generic IList, so its items carry no declared element type.
        /// </summary>
        public IList ExternalApps { get; set; }
        public int TrialDays { get; set; }
        public bool RecurringPeriod { get; set; }
        /// <summary>
        /// StartDate and EndDate are non-nullable, so when unset they hold DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public long SubscribersCount { get; set; }
        public string AccountId { get; set; }
        public bool Active { get; set; }
        public bool Sandbox { get; set; }
    }
}
