/*
 * Walks a BAML stream once from its start. It checks the header, turns each record into a
 * BamlRecord, hands it to the subclass's Visit, and calls ReadFinished at the end of the stream.
 * All the work happens inside the constructor, so subclasses receive Visit calls before their own
 * constructor bodies run.
 */
using System;
using System.IO;
using System.Text;

namespace Pass.BamlParser
{
    internal abstract class BamlReader
    {
        #region Instance Methods
        protected abstract void Visit( BamlRecord record );

        protected abstract void ReadFinished();
        #endregion

        #region Constructor
        public BamlReader( Stream stream )
        {
            stream.Position = 0;  // Back it up to read the file header (Length/magic string)

			BamlBinaryReader reader = new BamlBinaryReader( stream );
            int signatureLength = reader.ReadInt32();

            BinaryReader smallReader = new BinaryReader(stream, Encoding.Unicode); //从stream中读取文件是小端排列的Unicode
            // The length prefix counts bytes of UTF-16 text, so halving it gives the character
            // count; 12 bytes give 6 characters.
            string realSignature = new string(smallReader.ReadChars(signatureLength >> 1)); //取Baml文件的MSBAML（试过VS2010文件是MSBAML，所以匹配之）

            if ( realSignature != "MSBAML" )
            {
                throw new NotSupportedException();
            }

            int header1 = reader.ReadInt32();
			int header2 = reader.ReadInt32();
            int header3 = reader.ReadInt32();

            if ( !( header1 == 0x600000 && header2 == 0x600000 && header3 == 0x600000 ) )
            {
                throw new NotSupportedException();
            }

            while ( reader.BaseStream.Position < reader.BaseStream.Length )
            {
                BamlRecord record = BamlRecordFactory.FromType( ( BamlRecordType )reader.ReadByte() );
				// Offset is the position just after the record's type byte; variable-size records
				// read their size before their data.
				record.Offset = ( int )reader.BaseStream.Position;

                if ( record is BamlRecordVariableSize )
                {
					record.LoadRecordSize( reader );
                }

				record.LoadRecordData( reader );
                this.Visit( record );
            }

            this.ReadFinished();
        }
        #endregion
    }
}
