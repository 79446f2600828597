/*
 * Holds three settable values describing indexing activity: how many terms were indexed, how many
 * pages were spidered, and when indexing last ran.
 */
using System;

namespace Telerik.Search.Common
{
    public class IndexingStatistics
    {
        private int indexedTermsCount;
        private int spideredPagesCount;
        /// <summary>
        /// Starts at DateTime.MinValue, which is what readers get until a date is assigned.
        /// </summary>
        private DateTime lastIndexedDate = DateTime.MinValue;

        public int IndexedTermsCount
        {
            get { return this.indexedTermsCount; }
            set { this.indexedTermsCount = value; }
        }

        public int SpideredPagesCount
        {
            get { return this.spideredPagesCount; }
            set { this.spideredPagesCount = value; }
        }

        public DateTime LastIndexedDate
        {
            get { return this.lastIndexedDate; }
            set { this.lastIndexedDate = value; }
        }
    }
}
