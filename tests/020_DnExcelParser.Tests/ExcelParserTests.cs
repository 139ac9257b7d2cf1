using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using Pass.AddIn.Core;
using PassHost;
using Xunit;

namespace DnExcelParser.Tests
{
    public class ExcelParserTests
    {
        static readonly Host Host = LoadHost();
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        static Host LoadHost()
        {
            Host host = new Host();
            host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
            return host;
        }

        LoadedAddIn Parser => Host.Find("DnExcelParser");

        /// <summary>A workbook with one sheet "Texts"; each row's cells from column A, null = no cell.</summary>
        string Workbook(string name, params object[][] rows)
        {
            IWorkbook book = name.EndsWith(".xls") ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            ISheet sheet = book.CreateSheet("Texts");
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    if (rows[r][c] is string)
                        row.CreateCell(c).SetCellValue((string)rows[r][c]);
                    else if (rows[r][c] != null)
                        row.CreateCell(c).SetCellValue(Convert.ToDouble(rows[r][c]));
                }
            }
            string path = Path.Combine(_dir, name);
            using (FileStream stream = File.Create(path))
                book.Write(stream, false);
            return path;
        }

        static ISheet Sheet(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return WorkbookFactory.Create(stream).GetSheet("Texts");
        }

        static string Cell(ISheet sheet, string reference)
        {
            NPOI.SS.Util.CellReference r = new NPOI.SS.Util.CellReference(reference);
            ICell cell = sheet.GetRow(r.Row)?.GetCell(r.Col);
            return cell == null || cell.CellType == CellType.Blank ? null : cell.ToString();
        }

        /// <summary>Source options as the source dialog stores them, with the given columns changed.</summary>
        static void Options(string source, Dictionary<string, object> changes, Dictionary<string, object> target = null)
        {
            CPAIFileOptions[] options = { new CPAIFileOptions(), new CPAIFileOptions() };
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "SheetName", "Texts" }, { "StartAtRow", 2 }, { "IdCol", "A" }, { "GroupCol", "" }, { "SrcCol", "B" },
                { "CommentCol", "" }, { "MaxLenCol", "" }, { "MaxLineCol", "" }, { "MaxHeightCol", "" }, { "MaxWidthCol", "" },
                { "FontAliasCol", "" }, { "PropCol", "" }, { "DoSegment", 0 }, { "DontConvertEscape", 0 }, { "DoWriteEmpty", 0 },
            };
            foreach (KeyValuePair<string, object> change in changes)
                values[change.Key] = change.Value;
            foreach (KeyValuePair<string, object> value in values)
            {
                if (value.Value is int)
                    options[0].SetProperty(value.Key, (int)value.Value);
                else
                    options[0].SetProperty(value.Key, (string)value.Value);
            }
            foreach (KeyValuePair<string, object> value in target ?? new Dictionary<string, object>())
                options[1].SetProperty(value.Key, (string)value.Value);
            Host.WriteFileOptions(source, options);
        }

        static List<CPAIToken> Tokens(CPAICustomFile file) => file.Resources.SelectMany(r => r.Tokens).ToList();

        static object Id(CPAIToken token) => token.GetProperty(enmTokenProperties.tkpTokenStringRef);
        static object Text(CPAIToken token) => token.GetProperty(enmTokenProperties.tkpDefaultString);

        [Fact]
        public void Parse_ImportsOneStringPerRowWithItsColumns()
        {
            string source = Workbook("ui.xlsx",
                new object[] { "ID", "Text", "Comment", "Max", null, null, "Context" },
                new object[] { "open", "Open file", "menu entry", 12, null, null, "File menu" },
                new object[] { "lines", "First\\nSecond", null, "many" });
            Options(source, new Dictionary<string, object> { { "CommentCol", "C" }, { "MaxLenCol", "D" }, { "PropCol", "G:Context" } });

            CPAICustomFile file = Host.Parse(Parser, source);

            Assert.Equal(new[] { "Excel Sheet\tTexts" }, file.Resources.Select(r => r.Type + "\t" + r.ID));
            List<CPAIToken> tokens = Tokens(file);
            Assert.Equal(new object[] { "open", "lines" }, tokens.Select(Id));
            Assert.Equal(new object[] { "Open file", "First\nSecond" }, tokens.Select(Text));
            Assert.Equal("menu entry", tokens[0].GetProperty(enmTokenProperties.ATTRPROP_TOKEN_EXTERNAL_COMMENT));
            Assert.Equal(12, tokens[0].GetProperty(enmTokenProperties.ATTRPROP_TOKEN_MAXLENGTH));
            Assert.Equal("File menu", tokens[0].GetProperty("Context", PropSelectionType.PS_PROP_NONE));
            // A length that is no number is logged with its cell and read as 0.
            Assert.Equal(0, tokens[1].GetProperty(enmTokenProperties.ATTRPROP_TOKEN_MAXLENGTH));
            Assert.Contains(Host.AppTools.Log, l => l.Value.Contains("D3"));
        }

        [Fact]
        public void Generate_WritesTranslationsIntoTheTargetColumnOfACopy()
        {
            string source = Workbook("ui.xlsx",
                new object[] { "ID", "Text" },
                new object[] { "open", "Open file" },
                new object[] { "count", "Items" },
                new object[] { "lines", "First\\nSecond" },
                new object[] { "same", "Keep" });
            Options(source, new Dictionary<string, object> { { "DoWriteEmpty", 1 } }, new Dictionary<string, object> { { "TransCol", "C" } });
            string target = Path.Combine(_dir, "ui_fr.xlsx");

            Host.Generate(Parser, source, target, 1036, new Dictionary<string, string>
            {
                { "open", "Ouvrir le fichier" }, { "count", "5 éléments" }, { "lines", "Premier\nSecond" },
            });

            ISheet sheet = Sheet(target);
            Assert.Equal("Ouvrir le fichier", Cell(sheet, "C2"));
            // Text that would read as a number or formula stays text, without the apostrophe that marks it.
            Assert.Equal("5 éléments", Cell(sheet, "C3"));
            Assert.Equal(CellType.String, sheet.GetRow(2).GetCell(2).CellType);
            Assert.Equal("Premier\\nSecond", Cell(sheet, "C4"));
            // With DoWriteEmpty, an untranslated string leaves its cell empty.
            Assert.Null(Cell(sheet, "C5"));
            Assert.Equal("Open file", Cell(sheet, "B2"));
            Assert.Null(Cell(Sheet(source), "C2"));
        }

        [Fact]
        public void Convert_ImportsTheTranslationColumnOfAnXlsWorkbook()
        {
            string source = Workbook("ui.xls",
                new object[] { "ID", "Text", "Translation" },
                new object[] { "open", "Open file", "Datei öffnen" },
                new object[] { "close", "Close" });
            Options(source, new Dictionary<string, object>(), new Dictionary<string, object> { { "TransCol", "C" } });

            CPAICustomFile file = Host.Convert(Parser, source);

            List<CPAIToken> tokens = Tokens(file);
            Assert.Equal(new object[] { "open", "close" }, tokens.Select(Id));
            Assert.Equal(new object[] { "Datei öffnen", "" }, tokens.Select(Text));
        }

        [Fact]
        public void Rows_IdColumnsJoinGroupColumnsMakeResourcesAndShortGapsDoNotEndTheSheet()
        {
            List<object[]> rows = new List<object[]>
            {
                new object[] { "ID", "Text", "Sub", "Group" },
                new object[] { "menu", "Open", "open", "UI" },
                new object[] { null, "No id here" },
                new object[] { "menu", "Plain", null, null },
            };
            for (int i = 0; i < 49; i++)
                rows.Add(new object[0]);
            rows.Add(new object[] { "last", "After the gap", null, "UI" });
            string source = Workbook("ui.xlsx", rows.ToArray());
            Options(source, new Dictionary<string, object> { { "IdCol", "A;C" }, { "GroupCol", "D" } });

            CPAICustomFile file = Host.Parse(Parser, source);

            Assert.Equal(new[] { "UI", "(No Group)" }, file.Resources.Select(r => r.ID));
            Assert.Equal(new object[] { "menu.open", "last" }, file.Resources[0].Tokens.Select(Id));
            Assert.Equal(new object[] { "menu" }, file.Resources[1].Tokens.Select(Id));
        }

        [Fact]
        public void Rows_WithoutIdColumn_SourceCellsDecideAndFiftyEmptyRowsEndTheSheet()
        {
            List<object[]> rows = new List<object[]> { new object[] { "ID", "Text" }, new object[] { null, "One" } };
            for (int i = 0; i < 50; i++)
                rows.Add(new object[0]);
            rows.Add(new object[] { null, "Beyond the end" });
            string source = Workbook("ui.xlsx", rows.ToArray());
            Options(source, new Dictionary<string, object> { { "IdCol", "" } });

            List<CPAIToken> tokens = Tokens(Host.Parse(Parser, source));

            Assert.Equal(new object[] { "One" }, tokens.Select(Text));
            Assert.Equal(1, tokens[0].GetProperty(enmTokenProperties.ATTRPROP_TOKEN_SEGMENT_DNT));
        }

        [Fact]
        public void Parse_UnknownSheetOrMissingOptions_FailWithAWarning()
        {
            string source = Workbook("ui.xlsx", new object[] { "ID", "Text" }, new object[] { "a", "A" });
            Options(source, new Dictionary<string, object> { { "SheetName", "Other" } });
            Assert.Throws<HostException>(() => Host.Parse(Parser, source));
            Assert.Contains(Host.AppTools.Log, l => l.Key == ATLogType.Warning && l.Value == "Worksheet 'Other' not found.");

            File.Delete(source + ".options");
            Assert.Throws<HostException>(() => Host.Parse(Parser, source));
        }

        [Fact]
        public void Generate_WithoutTranslationColumn_WritesNothing()
        {
            string source = Workbook("ui.xlsx", new object[] { "ID", "Text" }, new object[] { "a", "A" });
            Options(source, new Dictionary<string, object>());
            string target = Path.Combine(_dir, "ui_de.xlsx");

            Assert.Throws<HostException>(() => Host.Generate(Parser, source, target, 1031, new Dictionary<string, string>()));
            Assert.False(File.Exists(target));
            Assert.Contains(Host.AppTools.Log, l => l.Value == "No translation column is set in the target file options.");
        }

        /// <summary>Runs the action on the dialog of the type name once it is shown.</summary>
        static void OnDialog(string typeName, Action<Form> action)
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                action(form);
            };
            timer.Start();
        }

        static Control Field(Form form, string name) => form.Controls.Find(name, true).Single();

        [Fact]
        public void OptionsDialogs_KeepTheirSettingsWithTheFile()
        {
            string source = Workbook("ui.xlsx", new object[] { "ID", "Text" }, new object[] { "a", "A" });
            OnDialog("SourceListOptionsDialog", form =>
            {
                Field(form, "SheetName").Text = "Texts";
                Field(form, "StartAt").Text = "2";
                Field(form, "IDCol").Text = "A;C";
                Field(form, "SrcCol").Text = "B";
                ((CheckBox)Field(form, "DoWriteEmpty")).Checked = true;
                ((Button)Field(form, "ID_OK")).PerformClick();
            });
            Assert.Equal(0, Host.EditFileOptions(Parser, source, 1));

            string shown = null;
            OnDialog("TargetListOptionsDialog", form =>
            {
                Field(form, "TransCol").Text = "C";
                ((Button)Field(form, "IDOK")).PerformClick();
            });
            Host.EditFileOptions(Parser, source, 2);
            OnDialog("SourceListOptionsDialog", form =>
            {
                shown = Field(form, "IDCol").Text + "|" + ((CheckBox)Field(form, "DoWriteEmpty")).Checked;
                Field(form, "SrcCol").Text = "Z";
                ((Button)Field(form, "ID_CANCEL")).PerformClick();
            });
            Host.EditFileOptions(Parser, source, 1);

            Assert.Equal("A;C|True", shown);
            CPAIFileOptions[] options = PassHost.Host.ReadFileOptions(source);
            Assert.Equal("Texts", options[0].GetProperty("SheetName"));
            Assert.Equal(2, options[0].GetProperty("StartAtRow"));
            Assert.Equal("B", options[0].GetProperty("SrcCol"));
            Assert.Equal(1, options[0].GetProperty("DoWriteEmpty"));
            Assert.Equal("C", options[1].GetProperty("TransCol"));
            Assert.Equal("", options[1].GetProperty("PropCol"));
            Assert.Single(Tokens(Host.Parse(Parser, source)));
        }

        [Fact]
        public void SourceOptionsDialog_RefusesASourceColumnListAndKeepsTheOptions()
        {
            string source = Workbook("ui.xlsx", new object[] { "ID", "Text" }, new object[] { "a", "A" });
            Options(source, new Dictionary<string, object>());
            string message = null;
            bool stayedOpen = false;
            OnDialog("SourceListOptionsDialog", form =>
            {
                Field(form, "SrcCol").Text = "B;C";
                OnDialog("MessageBoxForm", box =>
                {
                    message = box.Text;
                    box.Close();
                });
                ((Button)Field(form, "ID_OK")).PerformClick();
                stayedOpen = form.Visible;
                ((Button)Field(form, "ID_CANCEL")).PerformClick();
            });

            Host.EditFileOptions(Parser, source, 1);

            Assert.Equal("Error", message);
            Assert.True(stayedOpen);
            Assert.Equal("B", PassHost.Host.ReadFileOptions(source)[0].GetProperty("SrcCol"));
        }
    }
}
