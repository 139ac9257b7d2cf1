/*
 * Value struct that addresses one TM's source-target language pair in service calls.
 */
using System;

namespace DrameLio.GSAPI.Server
{
	public struct LanguageDirectionIdentity
	{
		public Guid TranslationMemoryId { get; set; }
		public String Source { get; set; }
		public String Target { get; set; }
	}
}
