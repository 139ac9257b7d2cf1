/*
 * Carries a culture name, a type label and a list of string items.
 */
using System.Collections.Generic;

namespace Garletor.Community.GroupShareKit.Models.Response.TranslationMemory
{
	public class Values
	{
		public string CultureName { get; set; }
		public string Type { get; set; }
		public List<string> Items { get; set; }
	}
}
