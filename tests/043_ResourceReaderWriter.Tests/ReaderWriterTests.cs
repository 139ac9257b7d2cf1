using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DnDotNet.ReflectionHelper;
using DotNetCoreSupport.Common;
using Pass.AddIn.Core;
using ResourceReaderWriter;
using Xunit;

namespace ResourceReaderWriter.Tests
{
    public class ReaderWriterTests
    {
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public ReaderWriterTests()
        {
            GlobalParseData.Singleton().AppTools = new CPAIApplicationTools();
        }

        static Dictionary<string, object> Entries(BaseResourceReader reader)
        {
            Dictionary<string, object> entries = new Dictionary<string, object>();
            IDictionaryEnumerator e = reader.GetResourceEnumerator();
            while (e.MoveNext())
                entries.Add((string)e.Key, e.Value);
            return entries;
        }

        [Fact]
        public void ResX_WrittenEntriesAndCommentsReadBack()
        {
            string path = Path.Combine(_dir, "Form1.resx");
            ResXWriter writer = new ResXWriter(path);
            writer.AddResource("label1.Text", "Hello", "greeting");
            writer.AddResource("label1.Size", new Size(10, 20));
            writer.AddResourceButSkipDuplicates("LABEL1.TEXT", "ignored");
            writer.AddResourceButSkipDuplicates("label2.Text", "Bye");
            writer.Close();

            BaseResourceReader reader;
            using (FileStream fs = File.OpenRead(path))
                reader = new ResXReader(path, fs);

            Dictionary<string, object> entries = Entries(reader);
            Assert.True(reader.IsResX);
            Assert.Equal(3, entries.Count);
            Assert.Equal("Hello", entries["label1.Text"]);
            Assert.Equal(new Size(10, 20), entries["label1.Size"]);
            Assert.Equal("Bye", entries["label2.Text"]);
            Assert.Equal("greeting", reader.GetComment("label1.Text"));
            Assert.Null(reader.GetComment("label2.Text"));
        }

        [Fact]
        public void ResX_UnresolvedTypeIsRecordedAsIssue()
        {
            string path = Path.Combine(_dir, "Missing.resx");
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><root>"
                + "<resheader name=\"resmimetype\"><value>text/microsoft-resx</value></resheader>"
                + "<resheader name=\"version\"><value>2.0</value></resheader>"
                + "<resheader name=\"reader\"><value>System.Resources.ResXResourceReader, System.Windows.Forms</value></resheader>"
                + "<resheader name=\"writer\"><value>System.Resources.ResXResourceWriter, System.Windows.Forms</value></resheader>"
                + "<data name=\"ok\" xml:space=\"preserve\"><value>fine</value></data>"
                + "<data name=\"gadget.Mode\" type=\"Nowhere.GadgetMode, Nowhere.Controls, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null\"><value>Fast</value></data>"
                + "</root>");

            BaseResourceReader reader;
            using (FileStream fs = File.OpenRead(path))
                reader = new ResXReader(path, fs);

            Assert.Equal("fine", Entries(reader)["ok"]);
            ReadingIssue issue = (ReadingIssue)reader.GetReadingIssues()["gadget.Mode"];
            Assert.Equal(ReadingIssueType.MissingType, issue.IssueType);
            Assert.StartsWith("Nowhere.GadgetMode, Nowhere.Controls", issue.IssueText);
        }

        [Fact]
        public void Resources_WrittenEntriesReadBackWithoutDuplicates()
        {
            string path = Path.Combine(_dir, "Strings.resources");
            ResourcesWriter writer = new ResourcesWriter(path, true);
            writer.AddResource("Title", "Main window");
            writer.AddResource("Origin", new Point(3, 4));
            writer.AddResource("Count", 42);
            writer.AddResourceButSkipDuplicates("title", "ignored");
            writer.Close();

            BaseResourceReader reader;
            using (FileStream fs = File.OpenRead(path))
                reader = new ResourcesReader(fs, DotNetVersion.Framework40);

            Dictionary<string, object> entries = Entries(reader);
            Assert.Equal(3, entries.Count);
            Assert.Equal("Main window", entries["Title"]);
            Assert.Equal(new Point(3, 4), entries["Origin"]);
            Assert.Equal(42, entries["Count"]);
            Assert.Equal(DotNetVersion.Framework40, reader.GetDependentFramework());
        }

        [Fact]
        public void CopyMissingResourceData_KeepsEditedValues()
        {
            string source = Path.Combine(_dir, "Source.resources");
            ResourcesWriter writer = new ResourcesWriter(source);
            writer.AddResource("A", "original A");
            writer.AddResource("B", "original B");
            writer.Close();

            string target = Path.Combine(_dir, "Target.resx");
            ResXWriter edited = new ResXWriter(target);
            edited.AddResource("A", "translated A");
            using (FileStream fs = File.OpenRead(source))
                edited.CopyMissingResourceData(new ResourcesReader(fs, DotNetVersion.Framework40));
            edited.Close();

            using (FileStream fs = File.OpenRead(target))
            {
                Dictionary<string, object> entries = Entries(new ResXReader(target, fs));
                Assert.Equal("translated A", entries["A"]);
                Assert.Equal("original B", entries["B"]);
            }
        }
    }
}
