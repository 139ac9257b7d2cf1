/*
 * Registers a parser add-in for spreadsheet files and drives Excel through COM interop to read,
 * translate or write back a single worksheet row by row. AddInComponent.Initialize stores the host
 * tools and add-in objects in static properties, and ParserComponent later uses StaticAddin to
 * find the data folder for its settings file. For parse, writeback and convert actions, ParseFile
 * opens the workbook in a hidden Excel instance under the Excel UI culture. It walks rows from a
 * configured start row until 50 consecutive empty rows, building one token per row with the ID,
 * the source text and optional limits and properties. On writeback the translated text of each
 * token goes into a translation column, and the workbook is saved at the target path.
 */
using System;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.Runtime.InteropServices;
using System.Configuration;
using Microsoft.Office.Interop.Excel;
using PassLib;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
using System.Linq;

namespace DnExcelParser
{
   /// <summary>
   /// Component class for ExcelParser
   /// </summary>
   public class AddInComponent : AddIn
   {/// <summary>
	/// Initializes the Add-In.
	/// </summary>
	/// <param name="init">The initalize object for the Add-In.</param>
	/// <param name="apptools">The tools object for the program.</param>
	/// <param name="addin">The tools object for the add-in.</param> 
      public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
      {
         // Both objects are static so that other components can reach them without an instance.
         // ParserComponent.EditCustomFileOptions depends on StaticAddin, so Initialize has to run
         // before any options dialog is shown.
         StaticApplicationTools = apptools;
         StaticAddin = addin;
         // Ident is a fixed string, while the display name and info text come from the localized
         // resources.
         init.Ident = "Excel Parser";
         init.Name = DnExcelParser.Properties.Resources.ExcelParserName;
         init.InfoText = DnExcelParser.Properties.Resources.ExcelParserDesc;
         init.Type = AddinType.ADDIN_TYPE_PARSER;
         // Check to see if we have the necessary DLL:s installed
         int asm_found = (int) apptools.GetProperty(ATProperties.ATP_ASSEMBLIES_FOUND);
         // A zero count from the host makes the add-in report RV_NOT_INSTALLED instead of RV_OK;
         // the init fields above are filled in either way.
         if (asm_found == 0)
         {
            return CPAIReturnValues.RV_NOT_INSTALLED;
         }

         return CPAIReturnValues.RV_OK;
      }

      /// <summary>
      /// Function that will read the add-in icons from a central resource.
      /// </summary>
      /// <param name="id">The ID of the icon to fetch.</param>
      /// <param name="bLarge">True to get the large icon.</param>
      /// <returns>An handle to an icon, or zero.</returns>
      public override IntPtr GetIconHandle(string id, bool bLarge)
      {
         System.Drawing.Icon icon = null;
         // Only the "sheet" id has an icon; any other id leaves icon null and the method returns
         // IntPtr.Zero.
         if (id == "sheet")
         {
            icon = DnExcelParser.Properties.Resources.Sheet;
         }
         if (icon == null)
            return IntPtr.Zero;
         System.Drawing.Size size = bLarge ? new System.Drawing.Size(32, 32) : new System.Drawing.Size(16, 16);
         // The Icon(Icon, Size) constructor picks the image in the resource closest to 32x32 or
         // 16x16, and the returned handle belongs to this new Icon object.
         icon = new System.Drawing.Icon(icon, size);
         return icon.Handle;
      }

      public static CPAIApplicationTools StaticApplicationTools { get; set; }
      /// <summary>
      /// StaticAddin has a private setter, so only Initialize in this class assigns it, while
      /// StaticApplicationTools can be set from outside.
      /// </summary>
      public static CPAIAddIn StaticAddin { get; private set; }
   }

   public class ParserComponent : Parser
   {
      /// <summary>
      /// Number of consecutive rows without content after which ParseFile stops reading the sheet.
      /// Each row that yields content resets the counter, so scattered blank rows never end the
      /// scan on their own.
      /// </summary>
      private const int MaxEmptyRows = 50;

      /// <summary>
      /// The function is called to retrieve custom parser data.
      /// </summary>
      /// <param name="parserData">A structure containing the parser data.</param>
      /// <returns>Zero on success, otherwise error code.</returns>
      public override int GetCustomParserData(ref CPAICustomParserData parserData)
      {
         // This semicolon-separated list matches the four extensions tested case-insensitively in
         // ParseFile.
         parserData.FileExt = "xls;xlsx;xlsm;xlsb";
         parserData.FileDesc = DnExcelParser.Properties.Resources.ExcelFiles;
         parserData.Flags = 34;
         return CPAIReturnValues.RV_OK;
      }

      private bool HasOptionsData(CPAIFileOptions fileOptions)
      {
         // Treats a non-null SheetName property as the sign that options exist; ParseFile needs
         // this same property to pick the worksheet.
         return fileOptions.GetProperty("SheetName") != null;
      }

      /// <summary>
      /// The function is called to access custom file options (e.g. use another File Options dialog to collect information).
      /// </summary>
      /// <param name="fileOptions">An array of file options structures.</param>
      /// <param name="select">0 = This function should collect all source and target relevant options. 1 = Filter for source only, 2 = Filter for target only.</param>
      public override int EditCustomFileOptions(CPAIFileOptions[] fileOptions, int select)
      {
         // The profile file sits in the add-in data folder, which requires
         // AddInComponent.Initialize to have set StaticAddin first.
         string install_path = AddInComponent.StaticAddin.GetDataFolder();
         PlProfile.SetProfileName(install_path + "\\settings.dat", PlProfile.ProfileType.PLP_REGISTRY_FILE);

         // Evaluate if we already have any settings and if so, get them so that they can be presented in the dialog.
         CPAIFileOptions fileOption = fileOptions[0];

         // Only select values 1 and 2 open a dialog. For select 0 neither branch runs, and the
         // method returns RV_OK without changing the options.
         if (select == 1) // Source only.
         {
            SourceOptionsList sourceOptionsList = new SourceOptionsList();
            // Options are loaded from the array, edited in the dialog and written back only on OK,
            // so Cancel leaves fileOptions untouched.
            sourceOptionsList.FromFileOptions(fileOptions);
            SourceListOptionsDialog sourceListOptionsDialog = new SourceListOptionsDialog(sourceOptionsList);

            DialogResult result = sourceListOptionsDialog.ShowDialog();

            if (result == DialogResult.OK)
            {
               sourceOptionsList.ToFileOptions(fileOptions);
            }
         }
         if (select == 2) // Target only.
         {
            TargetOptionsList targetOptionsList = new TargetOptionsList();
            // Target options follow the same load, edit and write-on-OK sequence as the source
            // options above.
            targetOptionsList.FromFileOptions(fileOptions);
            TargetListOptionsDialog targetListOptionsDialog = new TargetListOptionsDialog(targetOptionsList);

            DialogResult result = targetListOptionsDialog.ShowDialog();

            if (result == DialogResult.OK)
            {
               targetOptionsList.ToFileOptions(fileOptions);
            }
         }
         return CPAIReturnValues.RV_OK;
      }

      /// <summary>
      /// The function is called to parse a native file document. 
      /// </summary>
      /// <param name="filename">The native document full filename to parse.</param>
      /// <param name="action">The action that this function should take based on the specified filename.</param>
      /// <param name="customFile">An optional object to use with the parse event.</param>
      /// <returns>Zero on success, otherwise error code.</returns>
      public override long ParseFile(string filename, enmParsingTypes action, CPAICustomFile customFile)
      {
         // sa holds the ID column spec, sorg the group column spec and sg is reused for each other
         // column lookup in turn; all three are column letters from the custom file options.
         string sa = "";
         string sg = "";
         string sorg = "";

         switch (action)
         {
            case enmParsingTypes.FPAR_ACTION_CHECKSUPPORT:
               // Because of the case-insensitive comparison, a name such as "BOOK.XLSX" passes. A
               // supported name returns the fixed code below rather than RV_OK.
               if (!filename.EndsWith(".xls", StringComparison.InvariantCultureIgnoreCase) && 
                    !filename.EndsWith(".xlsx", StringComparison.InvariantCultureIgnoreCase) && 
                    !filename.EndsWith(".xlsm", StringComparison.InvariantCultureIgnoreCase) && 
                    !filename.EndsWith(".xlsb", StringComparison.InvariantCultureIgnoreCase))
               {
                  return CPAIReturnValues.RV_CANT_PARSE_FILE;
               }
               return 2147745962L;
               
            case enmParsingTypes.FPAR_ACTION_GETFILEINFO:
               // For file info, the method suggests target path rule 0 (the one defined in
               // GetTargetPathRule) and registers a resource named "Excel".
               customFile.SuggestTargetPathRule(0);
               customFile.HandleResource("Excel", DnExcelParser.Properties.Resources.ExcelSheetResources, 0, 0);
               break;

            case enmParsingTypes.FPAR_ACTION_PARSE:
            case enmParsingTypes.FPAR_ACTION_WRITEBACK:
            case enmParsingTypes.FPAR_ACTION_CONVERT:
               {
                  // These locals are declared outside the try so that the catch block can close
                  // the workbook, quit Excel and restore the thread culture for whatever was
                  // created before the failure.
                  Microsoft.Office.Interop.Excel.Application excelApplication = null;
                  Workbook workbook = null;
                  // str_exception keeps the last row ID read and error_last the last row number
                  // and value written. The catch block logs both to locate the failing row.
                  string str_exception = "";
                  string error_last = "";
                  CultureInfo cio = null;
                  CultureInfo cin = null;

                  try
                  {
                     // The same extension test guards the heavy actions, so an unsupported name
                     // returns before any Excel instance is started.
                     if (!filename.EndsWith(".xls", StringComparison.InvariantCultureIgnoreCase) && 
                           !filename.EndsWith(".xlsx", StringComparison.InvariantCultureIgnoreCase) && 
                           !filename.EndsWith(".xlsm", StringComparison.InvariantCultureIgnoreCase) && 
                           !filename.EndsWith(".xlsb", StringComparison.InvariantCultureIgnoreCase))
                     {
                        return CPAIReturnValues.RV_CANT_PARSE_FILE;
                     }
                     if (action == enmParsingTypes.FPAR_ACTION_WRITEBACK || action == enmParsingTypes.FPAR_ACTION_CONVERT)
                     {
                        // Writeback and convert both read the translation from the TransCol target
                        // property, so they refuse to run without it; parse does not need it.
                        if (customFile.GetProperty("TransCol", PropSelectionType.PST_TARGET) == null)
                        {
                           // We need a translation column to write back the translation.
                           this.ApplicationTools.WriteLog(DnExcelParser.Properties.Resources.NoTranslationColumn, ATLogType.ATLOG_WARNING);
                           return CPAIReturnValues.RV_CANT_PARSE_FILE;
                        }
                     }
                     if (action == enmParsingTypes.FPAR_ACTION_WRITEBACK)
                     {
                        // Copy a copy to the target folder since Excel updates the original file.
                        string targetfilename = (string)customFile.GetProperty(CustFileProperty.CFP_TARGET_FULLPATH, PropSelectionType.PST_TARGET);
                        // When the target path differs from the source, a missing target is first
                        // created as a copy, and an existing target is opened and updated as it
                        // stands. When the paths are equal, the source file itself is edited in
                        // place.
                        if (!targetfilename.Equals(filename, StringComparison.InvariantCultureIgnoreCase))
                        {
                           // Only copy the original if the filely doesnt already exist.
                           if (!File.Exists(targetfilename))
                              File.Copy(filename, targetfilename, true);
                           filename = targetfilename;
                        }
                     }
                     // This check applies to the redirected target path on writeback and to the
                     // original name otherwise.
                     if (!File.Exists(filename))
                     {
                        return CPAIReturnValues.RV_CANT_PARSE_FILE;
                     }
                     customFile.Log(ATLogType.ATLOG_DEBUG, "Initializing Excel...");
                     // Each call starts its own hidden Excel instance, and every exit after this
                     // point quits it (here, in the sheet lookup failure and in the catch block).
                     excelApplication = new ApplicationClass();
                     excelApplication.Visible = false;

                     // Use the culture of the Excel user interface language while processing.
                     cio = System.Threading.Thread.CurrentThread.CurrentCulture;
                     cin = new CultureInfo(excelApplication.LanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI));
                     System.Threading.Thread.CurrentThread.CurrentCulture = cin;

                     // The positional arguments are UpdateLinks 0, ReadOnly false (so Save works
                     // on writeback), Format 5, empty passwords, IgnoreReadOnlyRecommended false,
                     // Origin xlWindows, Delimiter "", Editable true, Notify false, Converter 0,
                     // AddToMru false, Local false and CorruptLoad false.
                     workbook = excelApplication.Workbooks.Open(filename, 0, false, 5, "", "", false,
                           XlPlatform.xlWindows, "", true, false, 0, false, false, false);

                     // --- Do project work --------
                     Sheets workSheetCollection = workbook.Worksheets;

                     Worksheet wsheet = null;
                     string sheetName = "";
                     // A missing SheetName option (null.ToString()) or a name not found in
                     // Worksheets both throw here. The catch logs a warning, quits Excel, restores
                     // the culture and reports that the file can't be parsed.
                     try
                     {
                        sheetName = customFile.GetProperty("SheetName", PropSelectionType.PST_CUSTOMUI).ToString();
                        wsheet = (Worksheet)workSheetCollection[sheetName];
                     }
                     catch (Exception)
                     {
                        this.ApplicationTools.WriteLog(string.Format(DnExcelParser.Properties.Resources.SheetNotFound, sheetName), ATLogType.ATLOG_WARNING);
                        excelApplication.Quit();
                        System.Threading.Thread.CurrentThread.CurrentCulture = cio;
                        return CPAIReturnValues.RV_CANT_PARSE_FILE;
                     }

                     CPAIResource resource = null;
                     // Create a resource used for as a group for sheets without resource column.
                     sorg = customFile.GetProperty("GroupCol", PropSelectionType.PST_CUSTOMUI).ToString();
                     if (sorg.Length == 0)
                     {
                        resource = customFile.HandleResource("Excel Sheet", sheetName, 0, 1);
                        resource.SetProperty(enmResourceProperties.ATTRPROP_RES_PARSERINFO, "Excel Parser:sheet");
                     }
                     AppSettingsReader configurationAppSettings = new AppSettingsReader();
                     int doSegmentParm = 0;
                     string strPropColumns = "";

                     try
                     {
                        // In these option reads, null or 0 means off and any other int means on. A
                        // value that isn't an int throws the cast, and the empty catch leaves the
                        // default.
                        doSegmentParm = ((customFile.GetProperty("DoSegment", PropSelectionType.PST_CUSTOMUI) == null) || ((int)customFile.GetProperty("DoSegment", PropSelectionType.PST_CUSTOMUI) == 0)) ? 0 : 1;
                     }
                     catch (Exception)
                     {
                     }
                     try
                     {
                        // The property columns for writeback come from the target selection here,
                        // whereas parse reads PropCol from the custom UI selection further down.
                        if (customFile.GetProperty("PropCol", PropSelectionType.PST_TARGET) != null)
                        {
                           strPropColumns = customFile.GetProperty("PropCol", PropSelectionType.PST_TARGET).ToString();
                        }
                     }
                     catch (Exception)
                     {
                     }
                     bool dontConvertEscape = false;
                     try
                     {
                        dontConvertEscape = ((customFile.GetProperty("DontConvertEscape", PropSelectionType.PST_CUSTOMUI) == null) || ((int)customFile.GetProperty("DontConvertEscape", PropSelectionType.PST_CUSTOMUI) == 0)) ? false : true;
                     }
                     catch (Exception)
                     {
                     }
                     bool doWriteEmpty = false;
                     try
                     {
                        doWriteEmpty = ((customFile.GetProperty("DoWriteEmpty", PropSelectionType.PST_CUSTOMUI) == null) || ((int)customFile.GetProperty("DoWriteEmpty", PropSelectionType.PST_CUSTOMUI) == 0)) ? false : true;
                     }
                     catch (Exception)
                     {
                     }

                     // multiline stays true for the whole loop, so the ID and group specs are
                     // always treated as semicolon-separated column lists.
                     bool multiline = true;
                     int empty_rows = 0;

                     // StartAtRow is an Excel row number (1-based) and must be stored as an int; a
                     // missing value throws and ends in the outer catch.
                     int row = (int)customFile.GetProperty("StartAtRow", PropSelectionType.PST_CUSTOMUI);
                     // The loop has no exit other than the empty-row break below or an exception
                     // caught by the outer handler.
                     while (true)
                     {
                        string rownumber = row.ToString();
                        string sourceString = "";
                        Range range = null;

                        // Get the ID of this row.
                        sa = customFile.GetProperty("IdCol", PropSelectionType.PST_CUSTOMUI).ToString();
                        if (sa.Length > 0)
                        {
                           if (multiline)
                           {
                              // Example: IdCol "A;C" with A5 "Menu" and C5 "Open" gives the ID
                              // "Menu.Open". If A5 is empty, the ID is just "Open", because "." is
                              // only added once some text has been collected.
                              string[] cols = sa.Split(';');
                              for (int sai = 0;sai <= cols.GetUpperBound(0);sai++)
                              {
                                 range = (Range)wsheet.get_Range(cols[sai] + rownumber, cols[sai] + rownumber);
                                 if (range.Value2 != null)
                                 {
                                    if (sourceString.Length > 0)
                                    {
                                       if (range.Value2.ToString().Length > 0)
                                          sourceString = sourceString + "." + range.Value2.ToString();
                                    }
                                    else
                                    {
                                       sourceString = range.Value2.ToString();
                                    }
                                 }
                              }
                              // A row whose ID cells are all empty is skipped and counted as
                              // empty, even if its source column holds text.
                              if (sourceString.Length == 0)
                              {
                                 empty_rows++;
                                 if (empty_rows == MaxEmptyRows)
                                 {
                                    empty_rows = 0;
                                    break;
                                 }
                                 else
                                 {
                                    row++;
                                    continue;
                                 }
                              }
                           }
                           else
                           {
                              range = (Range)wsheet.get_Range(sa + rownumber, sa + rownumber);
                              if (range.Value2 == null)
                              {
                                 empty_rows++;
                                 if (empty_rows == MaxEmptyRows)
                                 {
                                    empty_rows = 0;
                                    break;
                                 }
                                 else
                                 {
                                    row++;
                                    continue;
                                 }
                              }
                              sourceString = range.Value2.ToString();
                              empty_rows = 0;
                           }
                           // Recording the ID here lets the catch block name the row being
                           // processed when an exception occurs.
                           str_exception = sourceString;
                        }
                        
                        // Find out if this is a row ready for translation.
                        sg = customFile.GetProperty("SrcCol", PropSelectionType.PST_CUSTOMUI).ToString();
                        // range keeps pointing at the source cell from here on; its Text becomes
                        // the source text below.
                        range = (Range)wsheet.get_Range(sg + rownumber, sg + rownumber);
                        // Without ID columns, an empty source cell makes the row count as empty.
                        // With ID columns, a row that has an ID but no source text is still turned
                        // into a token with empty text.
                        if (sa.Length == 0 && range.Value2 == null)
                        {
                           empty_rows++;
                           if (empty_rows == MaxEmptyRows)
                           {
                              empty_rows = 0;
                              break;
                           }
                           else
                           {
                              row++;
                              continue;
                           }
                        }

                        // Reaching this point means the row has content, which is why only
                        // consecutive empty rows can reach MaxEmptyRows.
                        empty_rows = 0;
                        // Create a new resource for the data in this row
                        if (sorg.Length > 0)
                        {
                           Range rangeorg;
                           if (multiline)
                           {
                              // Example: GroupCol "B;D" with B7 "Dialogs" and D7 empty gives
                              // "Dialogs\" followed by the NoGroupDefined resource text, so each
                              // listed column adds one backslash-separated level.
                              string[] cols = sorg.Split(';');
                              string sorgstr = "";
                              for (int sai = 0; sai <= cols.GetUpperBound(0); sai++)
                              {
                                 rangeorg = (Range)wsheet.get_Range(cols[sai] + rownumber, cols[sai] + rownumber);
                                 if (sorgstr.Length > 0) sorgstr = sorgstr + "\\";
                                 // Emptiness is judged by the displayed Text, but the name is
                                 // taken from the raw Value2. A date cell therefore contributes
                                 // its serial number rather than the formatted date.
                                 if (rangeorg.Text.ToString().Length > 0)
                                    sorgstr = sorgstr + rangeorg.Value2.ToString();
                                 else
                                    sorgstr = sorgstr + DnExcelParser.Properties.Resources.NoGroupDefined;
                              }
                              if (sorgstr.Length > 0)
                              {
                                 // A resource is requested for every row with a group column, each
                                 // one getting sequence number 1 and the same parser info as the
                                 // sheet-wide resource.
                                 resource = customFile.HandleResource("Excel Sheet", sorgstr, 0, 1);
                                 if (resource != null)
                                 {
                                    resource.SetProperty(enmResourceProperties.ATTRPROP_RES_SEQUENCENUMBER, 1);
                                    resource.SetProperty(enmResourceProperties.ATTRPROP_RES_PARSERINFO, "Excel Parser:sheet");
                                 }
                              }
                           }
                           else
                           {
                              rangeorg = (Range)wsheet.get_Range(sorg + rownumber, sorg + rownumber);
                              if (rangeorg.Text.ToString().Length > 0)
                              {
                                 resource = customFile.HandleResource("Excel Sheet", rangeorg.Value2.ToString(), 0, 1);
                              }
                              else if (range.MergeArea.Count == 1)
                              {
                                 resource = customFile.HandleResource("Excel Sheet", DnExcelParser.Properties.Resources.NoGroupDefined, 0, 1);
                              }
                              if (resource != null)
                              {
                                 resource.SetProperty(enmResourceProperties.ATTRPROP_RES_PARSERINFO, "Excel Parser:sheet");
                              }
                           }
                        }
                        // Text is the cell as displayed, so the source text follows the cell's
                        // number format; for example, 0.5 formatted as a percentage is read as
                        // "50%".
                        string text_str = (string)range.Text;
                        // Convert replaces the source text with the translation cell's text. If
                        // that cell is empty, DoWriteEmpty decides: off gives an empty text, and
                        // on keeps the source text.
                        if (action == enmParsingTypes.FPAR_ACTION_CONVERT)
                        {
                           sg = customFile.GetProperty("TransCol", PropSelectionType.PST_TARGET).ToString();
                           range = (Range)wsheet.get_Range(sg + rownumber, sg + rownumber);
                           if (range.Value2 != null)
                           {
                              text_str = (string)range.Text;
                           }
                           else if (doWriteEmpty == false)
                           {
                              text_str = "";
                           }
                        }
                        // The test looks for the literal two characters backslash and n before
                        // MapLineBreaks changes them. Writeback reverses the mapping only for rows
                        // whose text contained them.
                        bool has_line_breaks = text_str.Contains("\\n");
                        CPAIToken token = resource.GetToken(0, true);
                        // With ID columns the row ID is stored as the token's TRANSOR_TEXT.
                        // Without them the token instead gets SEGMENT_DNT set to 1.
                        if (sa.Length > 0)
                        {
                           token.SetProperty(enmTokenProperties.ATTRPROP_TOKEN_TRANSOR_TEXT, sourceString);
                        }
                        else
                        {
                           token.SetProperty(enmTokenProperties.ATTRPROP_TOKEN_SEGMENT_DNT, 1);
                        }
                        // With DontConvertEscape off, the source text goes through MapLineBreaks,
                        // and writeback applies UnmapLineBreaks to the translation.
                        if (dontConvertEscape == false)
                        {
                           text_str = Tools.MapLineBreaks(text_str);
                        }
                        token.SetProperty(enmTokenProperties.ATTRPROP_TOKEN_SOURCETEXT, text_str);

                        // Comment, length, line, size, font and custom property columns are read
                        // only when parsing; writeback and convert skip them.
                        if (action == enmParsingTypes.FPAR_ACTION_PARSE)
                        {                        
                           int numberVal = 0;
                           // Get any comments from a comment column
                           sg = customFile.GetProperty("CommentCol", PropSelectionType.PST_CUSTOMUI).ToString();
                           if (sg.Length > 0)
                           {
                              range = (Range)wsheet.get_Range(sg + rownumber, sg + rownumber);
                              if (range.Value2 != null)
                              {
                                 token.SetProperty(enmTokenProperties.ATTRPROP_TOKEN_EXTERNAL_COMMENT, range.Value2.ToString());
                              }
                           }

                           // Max Length
                           sg = customFile.GetProperty("MaxLenCol", PropSelectionType.PST_CUSTOMUI).ToString();
                           if (sg.Length > 0)
                           {
                              range = (Range)wsheet.get_Range(sg + rownumber, sg + rownumber);
                              if (range.Value2 != null)
                              {
                                 // ConvertToInt gets the displayed text plus the cell address, for
                                 // example "G12", built from the column letter and the row number.
                                 numberVal = Tools.ConvertToInt((string)range.Text, sg + rownumber);
                                 token.SetProperty(enmTokenProperties.ATTRPROP_TOKEN_MAXLENGTH, numberVal);
                              }
                           }
                           // Max Lines
                           sg = customFile.GetProperty("MaxLineCol", PropSelectionType.PST_CUSTOMUI) == null ? "" : customFile.GetProperty("MaxLineCol", PropSelectionType.PST_CUSTOMUI).ToString();
                           if (sg.Length > 0)
                           {
                              range = (Range)wsheet.get_Range(sg + rownumber, sg + rownumber);
                              if (range.Value2 != null)
                              {
                                 numberVal = Tools.ConvertToInt((string)range.Text, sg + rownumber);
                                 token.SetProperty(enmTokenProperties.ATTRPROP_TOKEN_MAXLINES, numberVal);
                              }
                           }
                           // Max width
                           sg = customFile.GetProperty("MaxWidthCol", PropSelectionType.PST_CUSTOMUI).ToString();
                           if (sg.Length > 0)
                           {
                              range = (Range)wsheet.get_Range(sg + rownumber, sg + rownumber);
                              if (range.Value2 != null)
                              {
                                 numberVal = Tools.ConvertToInt((string)range.Text, sg + rownumber);
                                 token.SetProperty(20100, numberVal);
                              }
                           }
                           // Max height
                           sg = customFile.GetProperty("MaxHeightCol", PropSelectionType.PST_CUSTOMUI).ToString();
                           if (sg.Length > 0)
                           {
                              range = (Range)wsheet.get_Range(sg + rownumber, sg + rownumber);
                              if (range.Value2 != null)
                              {
                                 numberVal = Tools.ConvertToInt((string)range.Text, sg + rownumber);
                                 token.SetProperty(20101, numberVal);
                              }
                           }
                           // Font name
                           string fontName = "";
                           sg = customFile.GetProperty("FontAliasCol", PropSelectionType.PST_CUSTOMUI).ToString();
                           if (sg.Length > 0)
                           {
                              range = (Range)wsheet.get_Range(sg + rownumber, sg + rownumber);
                              if (range.Value2 != null)
                              {
                                 fontName = range.Value2.ToString();
                                 token.SetProperty(20102, fontName);
                              }
                           }

                           // Properties
                           sg = customFile.GetProperty("PropCol", PropSelectionType.PST_CUSTOMUI).ToString();
                           if (sg.Length > 0)
                           {
                              // PropCol lists "column:name" pairs separated by semicolons. For
                              // example, "H:Context" stores the H cell under property "Context".
                              // Entries without exactly one colon, or whose column doesn't convert
                              // to a positive number, are skipped.
                              string[] cols = sg.Split(';');
                              for (int cn = 0;cn <= cols.GetUpperBound(0);cn++)
                              {
                                 string[] param = cols[cn].Split(':');
                                 if (param.GetUpperBound(0) == 1)
                                 {
                                    sg = param[0].ToString();
                                    if (sg.Length > 0 && Tools.ConvertExcelColumnToInt(sg)>0)
                                    {
                                       range = (Range)wsheet.get_Range(sg + rownumber, sg + rownumber);
                                       if (range.Value2 != null)
                                       {
                                         // Could be a string or an int. Deal with it on parse side.
                                         token.SetProperty(param[1], range.Value2.ToString());
                                       }
                                    }
                                 }
                              }
                           }
                        }

                        // Segmentation
                        token.SetProperty(enmTokenProperties.ATTRPROP_TOKEN_SEGMENTATION, doSegmentParm);
                        // HandleToken runs after every property for the row has been set. On
                        // writeback the translated text is then read back from the same token.
                        resource.HandleToken();
                        if (action == enmParsingTypes.FPAR_ACTION_WRITEBACK)
                        {                         
                           // Writeback
                           sg = customFile.GetProperty("TransCol", PropSelectionType.PST_TARGET).ToString();
                           // The translation comes from the token's target selection, while
                           // text_str still holds the source text for the comparison below.
                           string valToInsert = (string)token.GetProperty(enmTokenProperties.ATTRPROP_TOKEN_SOURCETEXT, PropSelectionType.PST_TARGET);

                           // A leading apostrophe makes Excel store the value as literal text:
                           // "(1)" would otherwise become -1, and "007" would lose its zeros. An
                           // empty string gives '\0' from FirstOrDefault, which is not a digit.
                           if (valToInsert.StartsWith("'") || valToInsert.StartsWith("(") || char.IsDigit(valToInsert.FirstOrDefault()))
                           {
                              valToInsert = "'" + valToInsert;
                           }
                           // Values starting with "=" get the same apostrophe; other formula-like
                           // starts such as "+" or "-" are written unchanged.
                           if (valToInsert.StartsWith("="))
                           {
                              // If not, we will end up having formulae written
                              valToInsert = "'" + valToInsert;
                           }
                           int status = (int)token.GetProperty(enmTokenProperties.ATTRPROP_TOKEN_STATUS);
                           // With DoWriteEmpty on, a translation identical to the source on a
                           // token with status 0 is written as an empty cell. For example, source
                           // "OK" and translation "OK" clear the cell.
                           if (doWriteEmpty && valToInsert.Equals(text_str) && status == 0)
                           {
                              valToInsert = "";
                           }
                           if (dontConvertEscape == false)
                           {
                              if (has_line_breaks == true)
                              {
                                 valToInsert = Tools.UnmapLineBreaks(valToInsert, 0);
                              }
                           }
                           error_last = row.ToString() + ": " + valToInsert;
                           // The TransCol letters are turned into a column number, and the cell at
                           // the current row is overwritten with the prepared value.
                           wsheet.Cells[row, Tools.ConvertExcelColumnToInt(sg)] = valToInsert;
                           if (strPropColumns.Length > 0)
                           {
                              string[] cols = strPropColumns.Split(';');
                              for (int cn = 0;cn <= cols.GetUpperBound(0);cn++)
                              {
                                 string[] param = cols[cn].Split(':');
                                 if (param.GetUpperBound(0) == 1)
                                 {
                                    sg = param[0].ToString();
                                    if (sg.Length > 0 && Tools.ConvertExcelColumnToInt(sg) > 0)
                                    {
                                       string propertyVal;
                                       // A property is looked up by name in the target selection
                                       // first. If it is absent, the name is parsed as an int ID,
                                       // and a non-numeric name then throws a FormatException that
                                       // ends the run in the outer catch.
                                       if (token.GetProperty(param[1], PropSelectionType.PST_TARGET) != null)
                                       {
                                          propertyVal = token.GetProperty(param[1], PropSelectionType.PST_TARGET).ToString();

                                          wsheet.Cells[row, Tools.ConvertExcelColumnToInt(sg)] = propertyVal;
                                       }                                       
                                       else
                                       {
                                          int val = System.Convert.ToInt32(param[1]);
                                          if (token.GetProperty(val) != null)
                                          {
                                             propertyVal = token.GetProperty(val).ToString();

                                             wsheet.Cells[row, Tools.ConvertExcelColumnToInt(sg)] = propertyVal;
                                          }                                          
                                       }
                                    }
                                 }
                              }
                           }
                        }
                        row++;
                     }               
                     customFile.Log(ATLogType.ATLOG_DEBUG, "Saving Excel...");
                     // Only writeback saves. Close with SaveChanges false then discards any
                     // changes in the other modes, and for writeback it closes a workbook that has
                     // already been saved.
                     if (action == enmParsingTypes.FPAR_ACTION_WRITEBACK)
                     {
                        workbook.Save();
                     }
                     workbook.Close(false,"",false);
                     excelApplication.Quit();
                     // The thread culture is restored only after Excel has quit, so later work on
                     // this thread uses the original culture again.
                     System.Threading.Thread.CurrentThread.CurrentCulture = cio;
                  }
                  catch (Exception e)
                  {
                     // The catch logs the last row ID, the last write and the exception message,
                     // then cleans up only what was created. A null cio means the failure happened
                     // before the culture switch.
                     this.ApplicationTools.WriteLog(str_exception, ATLogType.ATLOG_WARNING);
                     this.ApplicationTools.WriteLog(error_last, ATLogType.ATLOG_WARNING);
                     this.ApplicationTools.WriteLog(e.Message, ATLogType.ATLOG_WARNING);

                     if (workbook != null) workbook.Close(false,"",false);
                     if (excelApplication != null) excelApplication.Quit();
                     if (cio != null) System.Threading.Thread.CurrentThread.CurrentCulture = cio;

                     return CPAIReturnValues.RV_CANT_PARSE_FILE;
                  }
                  break;
               }
            default:
               {
                  break;
               }
         }
         // File info and any action without a case of its own end here with RV_OK.
         return CPAIReturnValues.RV_OK;
      }

      public override int GetTargetPathRule(int index, ref string name, ref string desc, ref string path)
      {
         // Only rule index 0 is defined; any other index returns RV_NO_DATA.
         if (index == 0)
         {
            // The rule places the target under the source directory with the source file name.
            path = "<SrcDir>||\\<SrcName>";
            name = DnExcelParser.Properties.Resources.TargetPathRuleName;
            desc = DnExcelParser.Properties.Resources.TargetPathRuleDesc;
         }
         else
         {
            return CPAIReturnValues.RV_NO_DATA;
         }
         return CPAIReturnValues.RV_OK;
      }

      public override int QueryTargetPath(string par, string projectpath, string srcpath, int langid, ref string result)
      {
         // No custom target path is ever computed; every query returns RV_NO_DATA regardless of
         // its arguments.
         return CPAIReturnValues.RV_NO_DATA;
      }
   }
}
