/*
 * Defines the request and response shapes that Newtonsoft.Json maps to and from the cloud API, so
 * the lowercase property names must match the JSON field names. Fields marked JsonIgnore hold
 * client-side state, such as a folder's level and parent or whether to start a new project, and
 * are never sent or read. LCProjectCreate is serialized with nulls omitted, so resources left null
 * are left out of the create request. LCProjectTemplate also paints itself in an owner-drawn list
 * item: its name, then a source flag, an arrow and one flag for each target language. Enums are
 * read from the API's string values by member name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using static DnCloudExportTool.AddInComponent;

namespace DnCloudExportTool.Api
{
    public class LCNothing
    {
    }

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
            id = projectTemplate?.id;
        }
    }

    public class LCSimpleCreateResource
    {
        public string id { get; set; }
        /// <summary>
        /// A public field, which Newtonsoft serializes like a property, so every resource reference
        /// is sent with strategy "use".
        /// </summary>
        public string strategy = "use";

        public LCSimpleCreateResource(string id)
        {
            this.id = id;
        }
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
        /// A null id gives a null reference, so the field is dropped from the create JSON instead
        /// of being sent with a null id.
        /// </summary>
        public static LCSimpleCreateResource CreateResource(string id)
        {
            if(id == null)
            {
                return null;
            }
            return new LCSimpleCreateResource(id);
        }

        [JsonIgnore]
        public bool startProject;

        [JsonIgnore]
        public List<string> referenceFiles = new List<string>();
    }

    public class LCPath : LCSimpleIdentifier
    {
        public string location { get; set; }
    }

    public class LCLocation : LCSimpleIdentifier
    {
        public LCPath[] path { get; set; }
        [JsonIgnore]
        public int level;
        [JsonIgnore]
        public LCLocation location { get; set; }
    }

    public class LCLanguageDirectionProjectCreate
    {
        public LCLanguage sourceLanguage { get; set; }
        public LCLanguage targetLanguage { get; set; }

        /// <summary>
        /// This is an overload, not an override of object.Equals, so it only runs when called with
        /// this exact type. It throws if either direction lacks a language or a language code.
        /// </summary>
        public bool Equals(LCLanguageDirectionProjectCreate lng)
        {
            return this.sourceLanguage.languageCode.Equals(lng.sourceLanguage.languageCode) &&
            this.targetLanguage.languageCode.Equals(lng.targetLanguage.languageCode);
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
        public const string CreateURL = "/resources/project-templates/new";
        public string description { get; set; }
        public LCLanguageDirection[] languageDirections { get; set; }
        public LCSimpleIdentifier location { get; set; }
        public LCSimpleIdentifier translationEngine { get; set; }
        public LCSimpleIdentifier fileProcessingConfiguration { get; set; }
        public LCSimpleIdentifier pricingModel { get; set; }
        public LCSimpleIdentifier workflow { get; set; }

        /// <summary>
        /// Layout example for a name 80 pixels wide: the source flag is drawn at 83, the arrow box
        /// spans 99 to 113, and target flags start at 113, then 132, each 19 pixels further on.
        /// </summary>
        internal void Draw(DrawItemEventArgs e, Color color)
        {
            Rectangle bounds = e.Bounds;
            using (SolidBrush brush = new SolidBrush(color))
            {
                e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                e.Graphics.DrawString(this.name, e.Font, brush, (RectangleF)bounds);

                SizeF size = e.Graphics.MeasureString(this.name, e.Font);
                int offset = (int)size.Width;

                if (this.languageDirections != null && this.languageDirections.Length > 0)
                {
                    // Flags are drawn through the native device context. GDI+ cannot draw on this
                    // Graphics while the handle is held, so the arrow is drawn only after
                    // ReleaseHdc.
                    IntPtr hdc = e.Graphics.GetHdc();

                    offset += 3;
                    DrawFlag(this.languageDirections[0].sourceLanguage.languageCode, hdc, bounds, offset);
                    offset += 16;

                    // Reserves the 14-pixel slot between the source flag and the first target flag
                    // for the ">" drawn later.
                    Rectangle rect = new Rectangle(bounds.Left + offset, bounds.Top, 14, bounds.Height);
                    offset += 14;

                    foreach (LCLanguageDirection directon in this.languageDirections)
                    {
                        DrawFlag(directon.targetLanguage.languageCode, hdc, bounds, offset);
                        offset += 19;
                    }
                    e.Graphics.ReleaseHdc(hdc);

                    e.Graphics.DrawString(">", e.Font, brush, rect,
                        new StringFormat()
                        {
                            Alignment = StringAlignment.Center
                        }
                        );
                }
            }
        }

        /// <summary>
        /// A flag whose offset lies past the item's width is skipped. Otherwise it gets the
        /// remaining width from that offset, after the letter code is turned into a language id.
        /// </summary>
        public static void DrawFlag(string language, IntPtr hdc, Rectangle orig, int offset)
        {
            if (offset > orig.Width)
            {
                return;
            }

            int langId = AppTools.GetLangID(language, Pass.AddIn.Core.LanguageCodeTypes.LetterCode);
            Rectangle bounds = new Rectangle(orig.Left + offset, orig.Top, orig.Width - offset, orig.Height);
            AppTools.DrawLanguageFlag(hdc, bounds, langId, false);
        }
    }

    public class LCFileProcessingConfiguration : LCSimpleIdentifier
    {
        public const string CreateURL = "/resources/file-type-settings/new";
        public LCSimpleIdentifier location { get; set; }
    }

    public class LCTranslationEngine : LCSimpleIdentifier
    {
        public const string CreateURL = "/resources/translation-engines/new";
        public LCSimpleIdentifier location { get; set; }
    }

    public class LCPricingModel : LCSimpleIdentifier
    {
        public const string CreateURL = "/resources/pricing/new";
        public string description { get; set; }
        public string currencyCode { get; set; }
    }

    public class LCWorkflow : LCSimpleIdentifier
    {
        public const string CreateURL = "/resources/workflows/new";
        public string description { get; set; }
        public LCSimpleIdentifier location { get; set; }
    }

    public class LCLanguage
    {
        public string languageCode { get; set; }
        public string englishName { get; set; }

        public LCLanguage(string code)
        {
            this.languageCode = code;
        }
    }

    public class LCProject
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public DateTime? dueBy { get; set; }
        public LCProjectStatus status { get; set; }
        public LCLocation location { get; set; }
        /// <summary>
        /// These two public fields are not among the fields the project queries request, so they
        /// must be set by the caller before GetProjectUrl is used.
        /// </summary>
        public string LCAccountId;
        public string AccountBaseUrl;

        /// <summary>
        /// Joins the account base URL and project id, for example "{base}/projects/p1/dashboard".
        /// </summary>
        public string GetProjectUrl()
        {
            return $"{AccountBaseUrl}/projects/{id}/dashboard";
        }
    }

    public enum LCProjectStatus
    {
        created,
        inProgress,
        completed,
        cancelled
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
        public string role = "translatable";       // e.g., translatable, reference
        public string sourceLanguageCode;
        public string type = "native";
        /// <summary>
        /// Reference files switch the role to "reference" and clear the type. Translatable files
        /// keep "translatable" and "native".
        /// </summary>
        public LCUploadFile(bool isResourceFile)
        {
            if (isResourceFile)
            {
                this.role = "reference";
                this.type = null;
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


    public enum CloudAutomationErrorCode
    {
        /// <summary>
        /// No error occured.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// An unspecified error has occured.
        /// </summary>
        UnkownError,

        /// <summary>
        /// The user is not logged in LanguageCloud.
        /// </summary>
        NotLoggedIn,

        /// <summary>
        /// The project creation with template failed.
        /// </summary>
        CreateProjectFailed,

        /// <summary>
        /// The process failed to find a project.
        /// </summary>
        ProjectNotFound,

        /// <summary>
        /// The process failed to find a template.
        /// </summary>
        InvalidTemplate,

        /// <summary>
        /// The process failed to find where to save/create project in LanguageCloud.  
        /// </summary>
        InvalidLocation,

        /// <summary>
        /// Import Failed
        /// </summary>
        ImportFailed,
    }

    /// <summary>
    /// These names must match the version type strings the API returns, because
    /// GetProjectTargetFiles asks for latestVersion.type.
    /// </summary>
    public enum LCVersionType
    {
        native,
        bcm,
        sdlxliff,
    }

    /// <summary>
    /// These names must match the export status strings returned when an export is created or
    /// polled.
    /// </summary>
    public enum LCExportStatus
    {
        inProgress,
        completed,
        failed,
        created,
        skipped,
        cancelled
    };
}
