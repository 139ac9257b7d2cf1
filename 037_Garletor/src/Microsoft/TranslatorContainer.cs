using System;
using System.Data.Services.Client;

namespace Microsoft
{
    /// <summary>
    /// Client context of the retired DataMarket translator service (OData): the two service operations
    /// the provider calls, with their parameters as query options.
    /// </summary>
    public class TranslatorContainer : DataServiceContext
    {
        public TranslatorContainer(Uri serviceRoot) : base(serviceRoot)
        {
        }

        public DataServiceQuery<Translation> Translate(string Text, string To, string From)
        {
            DataServiceQuery<Translation> query = CreateQuery<Translation>("Translate");
            if (Text != null)
                query = query.AddQueryOption("Text", Quote(Text));
            if (To != null)
                query = query.AddQueryOption("To", Quote(To));
            if (From != null)
                query = query.AddQueryOption("From", Quote(From));
            return query;
        }

        public DataServiceQuery<Language> GetLanguagesForTranslation()
        {
            return CreateQuery<Language>("GetLanguagesForTranslation");
        }

        static string Quote(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}
