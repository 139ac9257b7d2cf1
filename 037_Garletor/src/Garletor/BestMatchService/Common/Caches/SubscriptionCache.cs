/*
 * Holds a dynamically typed subscription for the selected tenant and exposes nullable views over
 * it: translate permission, expiry, trial flag and day counts. Assigning Subscription, whether
 * directly, through Refresh or through Clear, rebuilds SubscriptionPackage, and a usable
 * subscription causes a package template fetch through the API client. Refresh only works after
 * SelectedTenantId is set. PassedSubscriptionDays depends on the start date that the
 * TotalSubscriptionDays getter parses and stores.
 */
using Garletor.BestMatchService.Common.Domain;
using Garletor.BestMatchService.Contracts.Subscription;
using System;

namespace Garletor.BestMatchService.Common.Caches
{
    public class SubscriptionCache : ISubscriptionCache
    {
        private int? _totalDays;
        /// <summary>
        /// Written as a side effect of reading TotalSubscriptionDays and read afterwards by
        /// PassedSubscriptionDays.
        /// </summary>
        private DateTime _startDate;
        private DateTime _endTime;
        private readonly IHelperApiClient _apiClient;
        private dynamic _subscription;

        public SubscriptionCache(IHelperApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        public string SelectedTenantId { get; set; }

        public string SelectedAccountId { get; set; }

        public dynamic Subscription
        {
            get
            {
                return _subscription;
            }

            set
            {
                _subscription = value;
                // Keeps SubscriptionPackage in step with every assignment, so even a plain
                // property set may call the API.
                RefreshPackageDetails();
            }
        }

        public SubscriptionPackage SubscriptionPackage { get; private set; }

        public bool HasSubscription => Subscription != null && Subscription.subscription != null;

        public bool? CanUserTranslate
        {
            get
            {
                if (Subscription == null || Subscription.subscription == null || Subscription.subscription.canTranslate == null)
                {
                    return null;
                }

                return Subscription.subscription.canTranslate;
            }
        }

        public bool? IsSubscriptionExpired
        {
            get
            {
                if (Subscription == null || Subscription.subscription == null)
                {
                    return null;
                }

                return Subscription.subscription.expired;
            }
        }

        public bool? IsTrial
        {
            get
            {
                if (Subscription == null || Subscription.subscription == null || Subscription.subscription.currentSubscriptionDetails == null)
                {
                    return null;
                }

                return Subscription?.subscription.currentSubscriptionDetails.trial;
            }
        }

        public int? TotalSubscriptionDays
        {
            get
            {
                // Comparing with false rejects both null (no subscription) and expired; when the
                // result is false, Subscription.subscription is known to be non-null, so the
                // second check can read from it.
                if (IsSubscriptionExpired != false || Subscription.subscription.currentSubscriptionDetails == null)
                {
                    return null;
                }

                var details = Subscription.subscription.currentSubscriptionDetails;
                string startDate = details.startDate;
                string endDate = details.endDate;
                if (DateTime.TryParse(startDate, out _startDate) && DateTime.TryParse(endDate, out _endTime))
                {
                    // A partial day of at least one hour counts as a full day: a span of 30 days 5
                    // hours gives 31, while 30 days 40 minutes stays 30 because Hours is 0.
                    _totalDays = RoundDays(_endTime - _startDate).Days;
                    return _totalDays;
                }

                return null;
            }
        }

        /// <summary>
        /// Reads TotalSubscriptionDays first so that _startDate is freshly parsed; Days truncates,
        /// and the count uses local time.
        /// </summary>
        public int? PassedSubscriptionDays => TotalSubscriptionDays != null ? DateTime.Now.Subtract(_startDate).Days : null as int?;

        public void Clear()
        {
            Subscription = null;
            SubscriptionPackage = null;
            SelectedTenantId = string.Empty;
            SelectedAccountId = string.Empty;
        }

        public void Refresh()
        {
            // Clear sets the tenant to empty, so a Refresh after Clear does nothing until a tenant
            // is chosen again.
            if (string.IsNullOrEmpty(SelectedTenantId))
            {
                return;
            }

            // GetSubscription takes no tenant argument, so the working account must be set on the
            // client first.
            _apiClient.SetWorkingAccount(SelectedTenantId);
            Subscription = _apiClient.GetSubscription();
        }

        private TimeSpan RoundDays(TimeSpan date)
        {
            if (date.Hours >= 1)
            {
                date += new TimeSpan(1, 0, 0, 0);
            }

            return date;
        }

        private void RefreshPackageDetails()
        {
            // Disabled subscriptions and ones without current details get no package, and no API
            // call is made.
            if (_subscription == null
                || _subscription.subscription == null
                || _subscription.subscription.enabled == false
                || _subscription.subscription.currentSubscriptionDetails == null)
            {
                SubscriptionPackage = null;
                return;
            }

            // The template id is converted to a string because GetPackageTemplate looks it up by
            // string.
            string id = _subscription.subscription.currentSubscriptionDetails.packageTemplateId.ToString();
            PackageTemplateContract packageTemplate = _apiClient.GetPackageTemplate(id);

            SubscriptionPackage = new SubscriptionPackage(packageTemplate);
        }
    }
}
