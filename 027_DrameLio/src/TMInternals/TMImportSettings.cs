/*
 * Builds the library's import settings with fixed defaults and can attach project field values
 * taken from a setup update. The constructor applies the defaults at once. SetUserDefinedField
 * converts each non-empty setup value into a typed field value and, if any survive, stores them as
 * ProjectSettings, which TMTranslationUnit later checks when deciding whether to create custom
 * fields.
 */
using System;
using System.Collections.Generic;
using Garletor.LanguagePlatform.TranslationMemory;
using Garletor.Core.Globalization;
using DrameLio.Data;
using DrameLio.Tools;
using DrameLio.Contracts;

namespace DrameLio.TMInternals
{
    /// <summary>
    /// Import Settings summary description.
    /// </summary>
    public class TMImportSettings
    {
        private ImportSettings _importSettings = null;

        public TMImportSettings()
        {
            _importSettings = new ImportSettings();

            InitImportSettings();
        }

        public ImportSettings Settings { get { return _importSettings; } }

        private void InitImportSettings()
        {
            _importSettings.CheckMatchingSublanguages = false;
            _importSettings.IncrementUsageCount = false;
            _importSettings.IsDocumentImport = false;
            // Allocates a one-element array whose single entry holds the enum's default value.
            _importSettings.ConfirmationLevels = new ConfirmationLevel[1];
        }

        public void SetUserDefinedField(ISetupUpdate setupUpdate)
        {
            FieldValues fieldValues = new FieldValues();

            foreach (ISetupUpdateFieldValue value in setupUpdate)
            {
                // Empty or null values are skipped for every type, so an empty setup entry never
                // adds a field.
                if (string.IsNullOrEmpty(value.Value))
                    continue;

                if (null == value.Value && value.Type != PEFieldValueType.MultipleString)
                    continue;

                switch (value.Type)
                {
                    case PEFieldValueType.Integer:
                        // Text that Convert.ToInt32 cannot parse, or that overflows Int32, is
                        // dropped silently; e.g. "12" adds 12, "abc" adds nothing.
                        try
                        {
                            fieldValues.Add(new IntFieldValue(value.ID, Convert.ToInt32(value.Value)));
                        }
                        catch { }
                        break;
                    case PEFieldValueType.SingleString:
                        fieldValues.Add(new SingleStringFieldValue(value.ID, value.Value));
                        break;
                    case PEFieldValueType.MultipleString:
                        // The comma-separated text is split by ToListFromString into the field's
                        // list of strings.
                        fieldValues.Add(new MultipleStringFieldValue(value.ID, value.Value.ToListFromString(',')));
                        break;
                    case PEFieldValueType.DateTime:
                        System.DateTime dt;

                        // Here continue moves on to the next setup value, so an unparsable date
                        // adds no field.
                        if (false == System.DateTime.TryParse(value.Value, out dt))
                            continue;

                        fieldValues.Add(new DateTimeFieldValue(value.ID, dt));
                        break;
                    case PEFieldValueType.SinglePicklist:
                        PicklistItem item = new PicklistItem(value.Value);
                        fieldValues.Add(new SinglePicklistFieldValue(value.ID, item));
                        break;
                    case PEFieldValueType.MultiplePicklist:
                        {
                            List<string> managedValues = value.Value.ToListFromString(',');
                            List<PicklistItem> itemValues = new List<PicklistItem>(managedValues.Count);

                            foreach (string managedValue in managedValues)
                            {
                                itemValues.Add(new PicklistItem(managedValue));
                            }
                            fieldValues.Add(new MultiplePicklistFieldValue(value.ID, itemValues));
                        }
                        break;
                }
            }

            // When no value survives, ProjectSettings keeps whatever it held before rather than
            // being cleared.
            if (fieldValues.Count > 0)
                _importSettings.ProjectSettings = fieldValues;
        }
    }
}
