/*
 * Translates a setup language pair into the library's search settings. The constructor applies
 * fixed base options, then the five configured penalties, then the configured filters. Each filter
 * penalty's conditions are checked, turned into typed atomic expressions, optionally negated, and
 * chained into one expression; filters that yield no expression are not added, and the hard filter
 * is built the same way. ApplyProviderPenalty and ApplySearchOptions are called afterwards per
 * request to set the provider penalty, search mode, minimum score and result limit.
 */
#define TRACE_TM

using System;
using System.Collections.Generic;
using Garletor.LanguagePlatform.TranslationMemory;
using DrameLio.Data;
using DrameLio.Tools;
using DrameLio.Contracts;

namespace DrameLio.TMInternals
{
    /// <summary>
    /// Search Settings summary description.
    /// </summary>
    public class TMSearchSettings
    {
        private SearchSettings _searchSettings = null;
        /// <summary>
        /// Kept so CheckFilterCondition can look up the fields of the pair's translation memory.
        /// </summary>
        private ISetupLanguagePair _languagePair = null;

        public TMSearchSettings(ISetupLanguagePair languagePair)
        {
            _languagePair = languagePair;
            _searchSettings = new SearchSettings();

            ApplyBaseSearchOptions();
            ApplyPenaltyOptions(languagePair.Penalties);
            ApplyFilterOptions(languagePair.Filters);
        }

        public SearchSettings Settings { get { return _searchSettings; } }

        public ISetupLanguagePair LanguagePair { get { return _languagePair; } }

        #region Search Control
        /// <summary>
        /// Sub-language matching and translation proposals are switched off for every search built
        /// here.
        /// </summary>
        private void ApplyBaseSearchOptions()
        {
            _searchSettings.CheckMatchingSublanguages = false;
            _searchSettings.ComputeTranslationProposal = false;
        }

        /// <summary>
        /// Each setup penalty value is added under its matching library penalty type.
        /// </summary>
        private void ApplyPenaltyOptions(ISetupPenalties setupPenalties)
        {
            _searchSettings.AddPenalty(PenaltyType.DifferentFormatting, setupPenalties.DifferentFormatting);
            _searchSettings.AddPenalty(PenaltyType.MissingFormatting, setupPenalties.MissingFormatting);
            _searchSettings.AddPenalty(PenaltyType.MultipleTranslations, setupPenalties.MultipleTranslation);
            _searchSettings.AddPenalty(PenaltyType.AutoLocalization, setupPenalties.AutoLocalization);
            _searchSettings.AddPenalty(PenaltyType.TextReplacement, setupPenalties.TextReplacement);
        }

        /// <summary>
        /// Accepts any condition whose field has a non-zero FieldType; a zero FieldType is accepted
        /// only when the pair has exactly one translation memory that defines a field with the same
        /// name and type. A condition without a field is rejected.
        /// </summary>
        private bool CheckFilterCondition(ISetupFilterCondition condition)
        {
            bool validFilter = false;

            if (null == condition.Field)
                return validFilter;

            if (0 != condition.Field.FieldType)
                validFilter = true;
            else
            {
                if (1 == _languagePair.GetTranslationMemoryCount())
                {
                    // The cast requires the language pair to also implement ISetupAllLanguagePair;
                    // otherwise it throws InvalidCastException.
                    foreach (PField pField in ((ISetupAllLanguagePair)_languagePair).GetTranslationMemory(0).Fields)
                    {
                        if (pField.Name == condition.Field.Name &&
                            pField.FieldType == condition.Field.FieldType)
                        {
                            validFilter = true;
                            break;
                        }
                    }
                }
            }


            return validFilter;
        }

        /// <summary>
        /// Returns null when no condition yields an expression, which leaves a filter unadded or
        /// the hard filter unset.
        /// </summary>
        private FilterExpression PrepareExpression(ISetupFilterPenalty filterPenalty)
        {
            List<FilterExpression> filterList = new List<FilterExpression>(filterPenalty.Conditions.Count);
            List<PELOperator> operatorList = new List<PELOperator>(filterPenalty.Conditions.Count);

            for (int i = 0; i < filterPenalty.Conditions.Count; i++)
            {
                ISetupFilterCondition condition = filterPenalty.Conditions[i];

                if (false == CheckFilterCondition(condition))
                    continue;

                // The setup operator is converted by its numeric value, so both enums must keep
                // matching values.
                AtomicExpression.Operator op = (AtomicExpression.Operator)condition.Operator;
                FilterExpression expr = null;

                string name = condition.Field.Name;

                // The field's value type picks the typed value class; multiple-value types split
                // the condition text on commas via ToListFromString.
                switch (condition.Field.ValueType)
                {
                    case PEFieldValueType.DateTime:
                        DateTime dt;

                        // An unparsable date leaves expr null, so the condition is dropped rather
                        // than failing the whole filter.
                        if (DateTime.TryParse(condition.Value, out dt))
                        {
                            expr = new AtomicExpression(
                                new DateTimeFieldValue(name, dt),
                                op);
                        }
                        break;
                    case PEFieldValueType.Integer:
                        // Non-numeric text is skipped, like bad input in the date branch.
                        int intValue;

                        if (Int32.TryParse(condition.Value, out intValue))
                        {
                            expr = new AtomicExpression(
                                new IntFieldValue(name, intValue),
                                op);
                        }
                        break;
                    case PEFieldValueType.SingleString:
                        expr = new AtomicExpression(
                            new SingleStringFieldValue(name, condition.Value),
                            op);
                        break;
                    case PEFieldValueType.SinglePicklist:
                        expr = new AtomicExpression(
                            new SinglePicklistFieldValue(
                                name,
                                new PicklistItem(condition.Value)),
                            op);
                        break;
                    case PEFieldValueType.MultipleString:
                        expr = new AtomicExpression(
                            new MultipleStringFieldValue(
                                name,
                                condition.Value.ToListFromString(',')),
                                op);
                        break;
                    case PEFieldValueType.MultiplePicklist:
                        {
                            List<string> multiValues = condition.Value.ToListFromString(',');
                            List<PicklistItem> managedValues = new List<PicklistItem>(multiValues.Count);

                            foreach (string value in multiValues)
                            {
                                managedValues.Add(new PicklistItem(value));
                            }
                            expr = new AtomicExpression(
                                new MultiplePicklistFieldValue(name, managedValues),
                                op);
                        }
                        break;
                }

                // Negation wraps the built expression in a Not node with no left operand.
                if (true == condition.NotValue && null != expr)
                {
                    expr = new ComposedExpression(null, ComposedExpression.Operator.Not, expr);
                }

                if (null != expr)
                {
                    filterList.Add(expr);
                    // Each kept expression is stored with its own condition's AndOr, keeping both
                    // lists the same length.
                    operatorList.Add(condition.AndOr);
                }
            }

            if (filterList.Count == 0)
                return null;
            else
            {
                // Chains from right to left, so operators nest to the right: kept conditions A
                // (And), B (Or), C give fase = C, then B Or C, then A And (B Or C). The last
                // condition's AndOr is never read.
                FilterExpression fase = filterList[filterList.Count - 1];

                for (int i = filterList.Count - 2; i >= 0; i--)
                {
                    // The operator is read from the kept condition at the same index as
                    // filterList, so skipped conditions do not shift the operators.
                    switch (operatorList[i])
                    {
                        case PELOperator.And:
                            fase = new ComposedExpression(filterList[i],
                                ComposedExpression.Operator.And, fase);
                            break;
                        case PELOperator.Or:
                            fase = new ComposedExpression(filterList[i],
                                ComposedExpression.Operator.Or, fase);
                            break;
                    }
                }

                return fase;
            }
        }

        private void ApplyFilterOptions(ISetupFilters setupFilters)
        {
            // Filters are added in setup order, each with its own name and penalty.
            int filterCount = setupFilters.GetPenaltyCount();

            for (int i = 0; i < filterCount; i++)
            {
                ISetupFilterPenalty setupFilter = setupFilters.GetFilterPenalty(i);
                FilterExpression fase = PrepareExpression(setupFilter);

                if (null != fase)
                {
                    Filter filter = new Filter(fase, setupFilter.Name, setupFilter.Penalty);
                    _searchSettings.AddFilter(filter);
                }
            }

            // Built after the scored filters; a null result sets HardFilter to null, clearing any
            // earlier hard filter.
            _searchSettings.HardFilter = PrepareExpression(setupFilters.HardFilter);
        }

        /// <summary>
        /// Clears any provider penalty set earlier before adding the new value, so calling this per
        /// request keeps the latest value.
        /// </summary>
        public void ApplyProviderPenalty(int value)
        {
            _searchSettings.RemovePenalty(PenaltyType.ProviderPenalty);
            _searchSettings.AddPenalty(PenaltyType.ProviderPenalty, value);
        }

        public void ApplySearchOptions(PESearchType searchType, ITranslationReqData reqData)
        {
            switch (searchType)
            {
                case PESearchType.PreTranslate:
                    // Only a pre-translation with a minimum match of exactly 100 uses exact
                    // search; e.g. 99 gives normal search.
                    if (reqData.MinimumMatch == 100)
                        _searchSettings.Mode = SearchMode.ExactSearch;
                    else
                        _searchSettings.Mode = SearchMode.NormalSearch;
                    break;
                case PESearchType.FuzzyMatch:
                    _searchSettings.Mode = SearchMode.FullSearch;
                    break;
                case PESearchType.Concordance:
                    _searchSettings.Mode = SearchMode.ConcordanceSearch;
                    break;
            }

            // These two are set for every search type, including types the switch does not handle,
            // which keep their previous Mode.
            _searchSettings.MinScore = reqData.MinimumMatch;
            _searchSettings.MaxResults = reqData.MaximumCount;
        }
        #endregion
    }
}
