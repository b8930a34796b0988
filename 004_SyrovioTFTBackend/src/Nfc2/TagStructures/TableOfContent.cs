namespace Syrovio.TFTBackend.Nfc2.TagStructures
{
    using System;
    using System.Collections.Generic;

    using Syrovio.TFTBackend.Nfc2.Tag;
    using Syrovio.TFTBackend.NfcService.NfcDataTypes;

    /// <summary>
    /// Class for NfcTAG table of content
    /// </summary>
    public class TableOfContent : CrcValidator
    {
        /// <summary>
        /// The content table definition of TOC
        /// </summary>
        private List<TocEntry> _contentTable;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableOfContent"/> class.
        /// Empty TableOfContent object
        /// </summary>
        public TableOfContent()
        {
            _contentTable = new List<TocEntry>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableOfContent"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public TableOfContent(ByteArray data) : base(data)
        {
            InterpretData(data);
        }
        #region Type declarations

        /// <summary>
        /// Inner class for describing the details of a memory bank
        /// </summary>
        public class TocEntry
        {
            /// <summary>
            /// Gets or sets the memory bank attribute.
            /// </summary>
            /// <value>
            /// The memory bank attribute.
            /// </value>
            public byte MbAttribut { get; set; }

            /// <summary>
            /// Gets or sets the memory bank content ID.
            /// </summary>
            /// <value>
            /// The memory bank content ID.
            /// </value>
            public byte MpcId { get; set; }

            /// <summary>
            /// Gets or sets the memory bank version.
            /// </summary>
            /// <value>
            /// The memory bank version.
            /// </value>
            public byte MpcVersion { get; set; }

            /// <summary>
            /// Gets or sets the length of the memory bank.
            /// </summary>
            /// <value>
            /// The length of the memory bank.
            /// </value>
            public byte MbLength { get; set; }

            /// <summary>
            /// Gets or sets the memory bank base address.
            /// </summary>
            /// <value>
            /// The memory bank base address.
            /// </value>
            public ushort MbBaseAddress { get; set; }

            /// <summary>
            /// Returns a <see cref="string" /> that represents this instance.
            /// </summary>
            /// <returns>
            /// A <see cref="string" /> that represents this instance.
            /// </returns>
            public override string ToString()
            {
                return string.Format("Memory bank Attribut={0} Id={1} Version={2} Length={3}, Address={4:X4}",
                    MbAttribut, MpcId, MpcVersion, MbLength, MbBaseAddress);
                }
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the table of contents
        /// </summary>
        public List<TocEntry> ContentTable
        {
            get { return _contentTable; }
        }
        #endregion

        #region private methods

        private void InterpretData(ByteArray data)
        {
            var toCount = data.Count / MemoryConstants.TocEntrySize;

            _contentTable = new List<TocEntry>(toCount);

            for (var i = 0; i < toCount; i++)
            {
                _contentTable.Add(GetTocEntry(data, i * MemoryConstants.TocEntrySize));
            }
        }

        /// <summary>
        /// Gets the toc entry.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="startIndex">The start index.</param>
        /// <returns></returns>
        private TocEntry GetTocEntry(ByteArray data, int startIndex)
        {
            var newTocEntry = new TocEntry
            {
                MbAttribut = data[startIndex],
                MpcId = data[startIndex + 1],
                MpcVersion = data[startIndex + 2],
                MbLength = data[startIndex + 3],
                MbBaseAddress = data.GetUshort(startIndex + 4)
            };

            return newTocEntry;
        }
        #endregion
    }
}
