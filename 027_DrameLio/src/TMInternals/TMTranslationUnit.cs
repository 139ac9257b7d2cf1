/*
 * Builds a library translation unit for storing a segment pair. Segments come either from plain
 * strings with a language code via SetSourceSegment and SetTargetSegment, or from the store
 * request via PrepareSegments, which also fills the system fields; whichever runs last sets the
 * segments. CopyCustomPropertiesToCustomFieldValues then maps the request's custom properties onto
 * the unit's field values, using the import settings to decide which new fields may be created.
 */
using System;
using DrameLio.Tools;
using DrameLio.Contracts;
using Garletor.LanguagePlatform.TranslationMemory;
using Garletor.LanguagePlatform.Core;
using System.Globalization;

namespace DrameLio.TMInternals
{
    /// <summary>
    /// TranslationUnit Helper class
    /// </summary>
    public class TMTranslationUnit
    {
        private TranslationUnit _translationUnit = null;

        public TMTranslationUnit()
        {
            _translationUnit = new TranslationUnit();
        }

        public TranslationUnit TranslationUnit { get { return _translationUnit; } }

        /// <summary>
        /// Converts the numeric language code through PTools to a culture that includes the region.
        /// </summary>
        private CultureInfo GetLanguageCulture(int lang)
        {
            return PTools.GetLanguageWithRegionCode(lang);
        }

        public void SetSourceSegment(string sourceString, int sourceLanguage)
        {
            Segment sSegment = new Segment(GetLanguageCulture(sourceLanguage));
            sSegment.Add(sourceString);

            _translationUnit.SourceSegment = sSegment;
        }

        public void SetTargetSegment(string targetString, int targetLanguage)
        {
            Segment tSegment = new Segment(GetLanguageCulture(targetLanguage));
            tSegment.Add(targetString);

            _translationUnit.TargetSegment = tSegment;
        }

        /// <summary>
        /// The same user becomes creator, changer and user, with a use count of zero; each
        /// timestamp reads the clock separately in UTC, so the three dates can differ slightly.
        /// </summary>
        private void SetSystemFields(ITranslationStoreData reqData)
        {
            _translationUnit.SystemFields.CreationUser = reqData.UserName;
            _translationUnit.SystemFields.CreationDate = System.DateTime.Now.ToUniversalTime();
            _translationUnit.SystemFields.ChangeUser = reqData.UserName;
            _translationUnit.SystemFields.ChangeDate = System.DateTime.Now.ToUniversalTime();
            _translationUnit.SystemFields.UseCount = 0;
            _translationUnit.SystemFields.UseUser = reqData.UserName;
            _translationUnit.SystemFields.UseDate = System.DateTime.Now.ToUniversalTime();
        }

        public void PrepareSegments(ITranslationStoreData reqData)
        {
            // The tag handler builds both segments from the request, replacing any set earlier by
            // SetSourceSegment or SetTargetSegment.
            DrameLio.Tagging.StoreTagHandler sth = new DrameLio.Tagging.StoreTagHandler();

            sth.PrepareSegmentsFromPTX(reqData);

            _translationUnit.SourceSegment = sth.SourceSegment;
            _translationUnit.TargetSegment = sth.TargetSegment;

            SetSystemFields(reqData);
        }

        public void CopyCustomPropertiesToCustomFieldValues(ITranslationStoreData reqData, TMImportSettings importSettings)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, string> kv in reqData.CustomProperties)
            {
                FieldValue fieldValue = null;
                if (_translationUnit.FieldValues.Exists(kv.Key))
                {
                    fieldValue = _translationUnit.FieldValues.Lookup(kv.Key);
                }

                if (null != fieldValue)
                {
                    // An existing field is overwritten only by a non-empty value, which replaces
                    // all its previous values.
                    if (false == string.IsNullOrEmpty(kv.Value))
                    {
                        fieldValue.Clear();
                        fieldValue.Add(kv.Value);
                    }
                }
                else
                {
                    // A missing field is created as a multiple-string field only when the value is
                    // non-empty and the import settings' ProjectSettings already hold a field of
                    // that name; without ProjectSettings no new field is created.
                    if (false == string.IsNullOrEmpty(kv.Value) && null != importSettings.Settings.ProjectSettings && importSettings.Settings.ProjectSettings.Exists(kv.Key))
                    {
                        fieldValue = _translationUnit.FieldValues.LookupOrCreate(kv.Key, FieldValueType.MultipleString);
                        fieldValue.Clear();
                        fieldValue.Add(kv.Value);
                    }
                }
            }
        }
   }
}
