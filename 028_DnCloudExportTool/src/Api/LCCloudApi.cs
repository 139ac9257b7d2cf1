/*
 * Declares the data shapes that a cloud project API exchanges as JSON through Newtonsoft.Json,
 * plus error codes for the export tool. LCProjectCreate is the request body for a new project: its
 * resource slots hold LCSimpleCreateResource wrappers built by CreateResource. Its reference file
 * list and start flag are marked JsonIgnore, so they travel with the object but not in the body.
 * The response-side types (templates, projects, files, export results) reuse LCSimpleIdentifier
 * for id and name. LCProjectTemplate can also paint itself into an owner-drawn list item as its
 * name followed by language flags.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Windows.Forms;

using AddInComponent;

namespace DnCloudExportTool.Api
{
	public class LCSimpleIdentifier
	{
		public string id { get; set; }
		public string name { get; set; }
	}

	public class LCSimpleProjectTemplate
	{
		public string id { get; set; }
		public LCSimpleProjectTemplate(LCProjectTemplate projectTemplate)
		{
			// A null template gives a null id instead of throwing.
			this.id = projectTemplate?.id;
		}
	}

	public class LCSimpleCreateResource
	{
		public LCSimpleCreateResource(string id)
		{
			this.id = id;
		}

		public string id { get; set; }

		/// <summary>
		/// This is a public field rather than a property, but Newtonsoft serializes public fields
		/// by default, so every wrapper is sent with strategy "use".
		/// </summary>
		public string strategy = "use";
	}

	public class LCProjectCreate
	{
		public string name { get; set; }
		public string description { get; set; }
		public DateTime dueBy { get; set; }
		public LCSimpleProjectTemplate projectTemplate { get; set; }
		public LCLanguageDirectionProjectCreate[] languageDirections { get; set; }
		public string location { get; set; }
		public LCSimpleCreateResource fileProcessingConfiguration { get; set; }
		public LCSimpleCreateResource translationEngine { get; set; }
		public LCSimpleCreateResource pricingModel { get; set; }
		public LCSimpleCreateResource workflow { get; set; }
		/// <summary>
		/// JsonIgnore keeps this field and startProject out of the serialized request.
		/// </summary>
		[JsonIgnore()]
		public List<string> referenceFiles = new();
		[JsonIgnore()]
		public bool startProject;

		/// <summary>
		/// A null id returns null, so an unset resource slot stays null rather than becoming a
		/// wrapper around a null id.
		/// </summary>
		public static LCSimpleCreateResource CreateResource(string id)
		{
			if (id == null)
				return null;
			return new LCSimpleCreateResource(id);
		}
	}

	public class LCLocation : LCSimpleIdentifier
	{
		/// <summary>
		/// This property has the same type as its class, so a location can point to another
		/// location and form a chain.
		/// </summary>
		public LCLocation location { get; set; }

		public string folderType { get; set; }

		public string referenceId { get; set; }

		/// <summary>
		/// This field is excluded from JSON and is never assigned in this class.
		/// </summary>
		[JsonIgnore()]
		public int level;
	}

	public class LCLanguageDirectionProjectCreate
	{
		public string sourceLanguageCode { get; set; }
		public string targetLanguageCode { get; set; }

		/// <summary>
		/// This overloads Equals rather than overriding it, so collections that use default
		/// equality ignore it. Both codes are compared with case-sensitive ordinal string equality.
		/// </summary>
		public bool Equals(LCLanguageDirectionProjectCreate lng)
		{
			return sourceLanguageCode.Equals(lng.sourceLanguageCode) && targetLanguageCode.Equals(lng.targetLanguageCode);
		}
	}

	public class LCLanguageDirection
	{
		public string id { get; set; }
		public LCLanguage sourceLanguage { get; set; }
		public LCLanguage targetLanguage { get; set; }
	}

	public class LCProjectTemplate : LCSimpleIdentifier
	{
		public string description { get; set; }
		public LCLanguageDirection[] languageDirections { get; set; }
		public LCSimpleIdentifier location { get; set; }
		public LCSimpleIdentifier translationEngine { get; set; }
		public LCSimpleIdentifier fileProcessingConfiguration { get; set; }
		public LCSimpleIdentifier pricingModel { get; set; }
		public LCSimpleIdentifier workflow { get; set; }

		public const string CreateURL = "/resources/project-templates/new";

		/// <summary>
		/// Paints the name and measures its width, then advances an x offset. For example, a width
		/// of 80 plus 3 puts the source flag at 83. Adding 16 gives 99, where a 14-wide box gets
		/// the "&gt;" sign. Adding 14 gives 113 for the first target flag, and each further target
		/// adds 19 (113, 132, ...).
		/// </summary>
		internal void Draw(DrawItemEventArgs e, Color color)
		{
			Rectangle f = e.Bounds;
			using (SolidBrush brush = new(color))
			{
				e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				e.Graphics.DrawString(name, e.Font, brush, f);
				SizeF size = e.Graphics.MeasureString(name, e.Font);
				int width = (int)size.Width;
				if (languageDirections != null && languageDirections.Length > 0)
				{
					IntPtr hdc = e.Graphics.GetHdc();
					width += 3;
					// Only the first direction's source language gets a flag, while every
					// direction contributes a target flag.
					DrawFlag(languageDirections[0].sourceLanguage.languageCode, hdc, f, width);
					width += 16;
					Rectangle centerRect = new(f.Left + width, f.Top, 14, f.Height);

					width += 14;
					foreach (LCLanguageDirection item in languageDirections)
					{
						DrawFlag(item.targetLanguage.languageCode, hdc, f, width);
						width += 19;
					}
					// The HDC is released before the arrow is drawn, because GDI+ calls on a
					// Graphics object are invalid while its HDC is held.
					e.Graphics.ReleaseHdc(hdc);
					e.Graphics.DrawString(">", e.Font, brush, centerRect, new StringFormat() { Alignment = StringAlignment.Center });
				}
			}
		}

		public static void DrawFlag(string language, IntPtr hdc, Rectangle orig, int offset)
		{
			// Flags whose start offset lies past the item's width are skipped. The rectangle
			// passed on runs from the offset to the right edge.
			if (offset > orig.Width)
				return;
			int flagid = AppTools.GetLangID(language, Pass.AddIn.Core.LanguageCodeTypes.MemoQLanguageCode);
			Rectangle rect = new(orig.Left + offset, orig.Top, orig.Width - offset, orig.Height);
			AppTools.DrawLanguageFlag(hdc, rect, flagid, false);
		}
	}


	public class LCFileProcessingConfiguration : LCSimpleIdentifier
	{
		public LCSimpleIdentifier location { get; set; }

		public const string CreateURL = "/resources/file-type-settings/new";
	}


	public class LCTranslationEngine : LCSimpleIdentifier
	{
		public LCSimpleIdentifier location { get; set; }

		public const string CreateURL = "/resources/translation-engines/new";
	}

	public class LCPricingModel : LCSimpleIdentifier
	{
		public string description {  get; set; }
		public string currencyCode {  get; set; }

		public const string CreateURL = "/resources/pricing/new";
	}

	public class LCWorkflow : LCSimpleIdentifier
	{
		public string description { get; set; }
		public LCSimpleIdentifier location { get; set; }

		public const string CreateURL = "/resources/workflows/new";
	}

	public class LCLanguage
	{
		public string languageCode { get; set; }
		public string englishName { get; set; }
	}

	public class LCProject
	{
		/// <summary>
		/// These are plain fields that are not part of the API payload shape. GetProjectUrl needs
		/// both of them to be set by the caller.
		/// </summary>
		public string LCAccountId;
		public string AccountBaseUrl;
		public string id { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public DateTime? dueBy { get; set; }
		public LCProjectStatus status { get; set; }
		public LCLocation location { get; set; }

		/// <summary>
		/// A base of "B" and an id of "42" give "B/projects/42/dashboard".
		/// </summary>
		public string GetProjectUrl()
		{
			return $"{AccountBaseUrl}/projects/{id}/dashboard";
		}
	}

	public class LCSourceFile
	{
		public string id { get; set; }
		public string name { get; set; }
		public string role { get; set; }
		public LCLanguage language { get; set; }
	}

	public class LCFileVersion
	{
		public string id { get; set; }
		public LCVersionType type { get; set; }
	}

	public class LCTargetFile
	{
		public string id { get; set; }
		public LCLanguageDirection languageDirection { get; set; }
		public LCSourceFile sourceFile { get; set; }
		public LCFileVersion latestVersion { get; set; }
	}

	public class LCUploadFile
	{
		public string projectId;
		public string name;
		public string sourceLanguageCode;
		/// <summary>
		/// The defaults describe a translatable native file. The constructor switches resource
		/// files to role "reference" with a null type.
		/// </summary>
		public string role = "translatable";

		public string type = "native";
		/// <param name="isResourceFile">true для ресурсных файлов</param>
        public LCUploadFile(bool isResourceFile)
		{
			if (isResourceFile)
			{
				role = "reference";
				type = null;
			}
		}
	}

	public class LCFileExportResult
	{
		public string id { get; set; }
		public LCExportStatus status { get; set; }
		public string errorMessage { get; set; }
		public string downloadUrl { get; set; }
	}

	public enum LCProjectStatus
	{
		created,
		inProgress,
		completed,
		cancelled
	}

	public enum LCVersionType
	{
		native,
		bcm,
		sdlxliff
	}

	public enum LCExportStatus
	{
		inProgress,
		completed,
		failed,
		created,
		skipped,
		cancelled
	}

	public enum CloudAutomationErrorCode
	{
		/// <summary>
		/// Ok is pinned to 0, so the default value means success. The other members count up from
		/// 1, ending with ImportFailed at 7.
		/// </summary>
		Ok = 0,
		UnkownError,
		NotLoggedIn,
		CreateProjectFailed,
		ProjectNotFound,
		InvalidTemplate,
		InvalidLocation,
		ImportFailed
	}
}
