using Garletor.FileTypeSupport.Framework.BilingualApi;
using Garletor.FileTypeSupport.Framework.Core.Utilities.BilingualApi;
using Garletor.FileTypeSupport.Framework.Bilingual;
using Garletor.FileTypeSupport.Framework.IntegrationApi;
using Garletor.FileTypeSupport.Framework.Integration;
using Garletor.FileTypeSupport.Framework;
using Garletor.FileTypeSupport.Framework.NativeApi;

using Pass.AddIn.Core;
using System.Resources;
using System.IO;
using Garletor.FileTypeSupport.Framework.Core.Utilities;

namespace AlvoTec
{
    /// <summary>
    /// Collects paragraph units in a buffer held from construction, together with the file and
    /// document properties. ExportReader reads the metadata and PUBuffer after parsing has
    /// finished.
    /// </summary>
    class PassoloDocument : IBilingualContentProcessor, IBilingualContentHandler
	{
		#region Private Members
		private IBilingualContentHandler _Output = null;
		private ParagraphUnitBuffer _puBuffer = null;
		private IFileProperties _fileProperties = null;
		private IDocumentProperties _documentProperties = null;
		#endregion

		#region Public Members called by document producer
		/// <summary>
		/// Constructor
		/// </summary>
		public PassoloDocument()
		{
            _puBuffer = new ParagraphUnitBuffer();
            // Held from the start, so units received during Parse are still stored when PUBuffer
            // is read afterwards.
            _puBuffer.Hold();
		}

        public ParagraphUnitBuffer PUBuffer
        {
            get
            {
                return _puBuffer;
            }
        }

		/// <summary>
		/// Initialize method
		/// </summary>
		/// <param name="documentInfo">Document info</param>
		public void Initialize(IDocumentProperties documentInfo)
		{
			_documentProperties = documentInfo;
			// Output may still be null here. The properties are stored anyway, so they stay
			// readable after parsing.
			if (_Output != null)
			{
				_Output.Initialize(documentInfo);
			}
		}

		/// <summary>
		/// Complete method
		/// </summary>
		public void Complete()
		{
			if (_Output != null)
			{
				_Output.Complete();
			}
		}

		/// <summary>
		/// Sets the fileInfo for files that are processed in a couple of smaller documents.
		/// </summary>
		/// <param name="fileInfo">File Info</param>
		public void SetFileProperties(IFileProperties fileInfo)
		{
			// ExportReader reads the export metadata from the properties stored here, so they must
			// be kept even when there is no Output.
			_fileProperties = fileInfo;
			if (_Output != null)
			{
				_Output.SetFileProperties(fileInfo);
			}
		}

		/// <summary>
		/// There is no need to use this method in a real document producer. It is 
		/// used for testing to indicate that processing has completed.
		/// </summary>
		public void FileComplete()
		{
		}

		/// <summary>
		/// Make this class an IBilingualContentProcessor in order to pass a document through the producer/processor chain.   
		/// Holds segments until the document writer is attached (for the paragraph unit chain).
		/// </summary>
		/// <param name="paragraphUnit">Paragraph unit being processed</param>
		public void ProcessParagraphUnit(IParagraphUnit paragraphUnit)
		{
            // Units always go through the buffer rather than straight to Output. The buffer's own
            // Output is set together with this class's Output.
            _puBuffer.ProcessParagraphUnit(paragraphUnit);
    	}

		/// <summary>
		/// Fileproperties
		/// </summary>
		public IFileProperties FileProperties
		{
			get
			{
				return _fileProperties;
			}
			set
			{
				_fileProperties = value;
			}
		}

		/// <summary>
		/// Documentproperties
		/// </summary>
		public IDocumentProperties DocumentProperties
		{
			get
			{
				return _documentProperties;
			}
			set
			{
				_documentProperties = value;
			}
		}
		#region IBilingualContentProcessor Members


		/// <summary>
		///  Gets/Sets the output writer used by this document producer to emit 
		/// segments/text output from content processed by the various object implementing 
		/// other producer interfaces. 
		/// </summary>
		public virtual IBilingualContentHandler Output
		{
			get
			{
				return _Output;
			}
			set
			{
				_Output = value;
                // Keeps the buffer pointed at the same handler, so units it releases reach the
                // current Output.
                _puBuffer.Output = value;
            }
		}
		#endregion
		#endregion
	}
}
