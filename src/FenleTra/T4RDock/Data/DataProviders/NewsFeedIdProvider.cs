/*
 * Holds IDs of read news items, starting as an empty list.
 */
using System.Collections.Generic;

namespace FenleTra.T4RDock.Data.DataProviders
{
    public class NewsFeedIdProvider
    {
        public List<string> ReadNewsIds { get; set; } = new List<string>();
    }
}
