/*
 * Collects every record the base reader visits into a list, in stream order, for callers that need
 * the flat record sequence.
 */
using System.Collections.Generic;
using System.IO;

namespace Pass.BamlParser
{
	/// <summary>
	/// 轻量级的 BamlRecord 读取器：
    /// 因为只需要BamlRecord序列，而不需要再创建复杂的Node树。
	/// </summary>
	internal class BamlRecordReader : BamlReader
	{
        #region Variables
        /// <summary>
        /// Initialized at declaration because field initializers run before the base constructor,
        /// which calls Visit. Creating the list in the constructor body would leave it null while
        /// reading.
        /// </summary>
        List<BamlRecord> _records = new List<BamlRecord>();
        #endregion

        #region Constructor
        public BamlRecordReader( Stream stream ) : base( stream )
		{
        }
        #endregion

        #region Instance Properties
        public List<BamlRecord> Records
        {
            get
            {
                return _records;
            }
        }
        #endregion

        #region Override Methods
        protected override void Visit( BamlRecord record )
        {
           _records.Add( record );
        }

        protected override void ReadFinished()
        {
        }
        #endregion
    }
}
