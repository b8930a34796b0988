using Syrovio.TFTBackend.Nfc2.Tag;
using System;
using System.Collections.Generic;

namespace Syrovio.TFTBackend.ProgrammingService
{
    /// <summary>
    /// This class creates mapping between Memory Bank id and index in document. 
    /// </summary>
    internal class MemoryBankIdToIndexMapping
    {
        //Mapping dictionary
        private Dictionary<int, int> _mapping = new Dictionary<int, int>(10);

        /// <summary>
        /// Method will create the mapping based on Content Table in the document.
        /// </summary>
        /// <param name="tag">Document containing Content Table</param>
        public void CreateMapping(Nfc2Tag tag)
        {
            _mapping.Clear();
            for (int i=0; i < tag.TableOfContent.ContentTable.Count; i++)
            {
                _mapping.Add((int)tag.TableOfContent.ContentTable[i].MpcId, i);
            }
        }

        /// <summary>
        /// Method find index of Memory Bank based on its id.
        /// </summary>
        /// <param name="id">Memory bank id. (from 1 to 207)</param>
        public int GetIndexFromId(int id)
        {
            return _mapping[id];
        }
    }
}
