// Stand-in for the vendor's file-type SDK (FileTypeSupport): the converter that runs a bilingual parser
// through processors into a writer, and the filter manager that merges bilingual files.
using Garletor.FileTypeSupport.Bilingual.GarletorXliff;
using Garletor.FileTypeSupport.Framework.Bilingual;
using Garletor.FileTypeSupport.Framework.BilingualApi;
using Garletor.FileTypeSupport.Framework.IntegrationApi;
using Garletor.FileTypeSupport.Framework.NativeApi;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Garletor.FileTypeSupport.Framework.IntegrationApi
{
    public class OutputFileProperties
    {
        public string OutputFilePath { get; set; }
        public ContentRestriction ContentRestriction { get; set; }
    }

    public class OutputFileInfo
    {
        public string Filename { get; set; }
    }

    public delegate void OutputPropertiesProvider(OutputFileProperties properties, IPersistentFileConversionProperties conversionProperties, OutputFileInfo info);
    public delegate void BilingualDocumentOutputPropertiesProvider(OutputFileProperties outputProperties, IDocumentProperties documentInfo, OutputFileInfo suggestedOutputFileInfo);

    public class MessageEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public interface IFileExtractor
    {
        IBilingualParser BilingualParser { get; set; }
    }

    public interface IMultiFileConverter : IDisposable
    {
        Integration.BilingualDocumentGenerator BilingualDocumentGenerator { get; set; }
        OutputPropertiesProvider OutputPropertiesProvider { get; set; }
        BilingualDocumentOutputPropertiesProvider BilingualDocumentOutputPropertiesProvider { get; set; }
        void AddExtractor(IFileExtractor extractor);
        void AddBilingualProcessor(IBilingualContentProcessor processor);
        void Parse();
    }
}

namespace Garletor.FileTypeSupport.Framework.Integration
{
    public class FileExtractor : IFileExtractor
    {
        public IBilingualParser BilingualParser { get; set; }
    }

    /// <summary>Writes the bilingual document the converter produces.</summary>
    public class BilingualDocumentGenerator
    {
        public XliffFileWriter Writer { get; set; }
    }

    /// <summary>Runs each extractor's parser through the processors (in the order added) into the generator's writer.</summary>
    public class MultiFileConverter : IMultiFileConverter
    {
        readonly List<IFileExtractor> extractors = new List<IFileExtractor>();
        readonly List<IBilingualContentProcessor> processors = new List<IBilingualContentProcessor>();

        public BilingualDocumentGenerator BilingualDocumentGenerator { get; set; }
        public OutputPropertiesProvider OutputPropertiesProvider { get; set; }
        public BilingualDocumentOutputPropertiesProvider BilingualDocumentOutputPropertiesProvider { get; set; }

        public void AddExtractor(IFileExtractor extractor) { extractors.Add(extractor); }
        public void AddBilingualProcessor(IBilingualContentProcessor processor) { processors.Add(processor); }

        public void Parse()
        {
            XliffFileWriter writer = BilingualDocumentGenerator?.Writer;
            if (writer != null && BilingualDocumentOutputPropertiesProvider != null)
            {
                OutputFileProperties properties = new OutputFileProperties { OutputFilePath = writer.OutputFilePath };
                BilingualDocumentOutputPropertiesProvider(properties, null, new OutputFileInfo { Filename = writer.OutputFilePath });
                writer.OutputFilePath = properties.OutputFilePath;
            }
            IBilingualContentHandler head = writer;
            for (int i = processors.Count - 1; i >= 0; i--)
            {
                processors[i].Output = head;
                head = processors[i];
            }
            foreach (IFileExtractor extractor in extractors)
            {
                extractor.BilingualParser.Output = head;
                while (extractor.BilingualParser.ParseNext())
                {
                }
            }
        }

        public void Dispose()
        {
            foreach (IFileExtractor extractor in extractors)
                extractor.BilingualParser.Dispose();
        }
    }

    /// <summary>Converts files of the registered file types; here: bilingual files merged into one.</summary>
    public class PocoFilterManager
    {
        public PocoFilterManager(bool autoLoadFileTypes) { }

        public void AddFileTypeDefinition(GarletorXliffFilterComponentBuilder builder) { }

        public IMultiFileConverter GetConverterToDefaultBilingual(string[] files, string outputFilePath, CultureInfo sourceLanguage, Encoding suggestedEncoding, EventHandler<MessageEventArgs> messageHandler)
        {
            MultiFileConverter converter = new MultiFileConverter();
            converter.BilingualDocumentGenerator = new BilingualDocumentGenerator { Writer = new XliffFileWriter(outputFilePath) };
            foreach (string file in files)
                converter.AddExtractor(new FileExtractor { BilingualParser = new XliffFileReader(file) });
            return converter;
        }
    }
}
