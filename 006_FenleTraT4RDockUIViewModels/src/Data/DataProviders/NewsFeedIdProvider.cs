using System.Collections.Generic;

namespace FenleTra.T4RDock.Data.DataProviders
{
    /// <summary>The news the user has seen.</summary>
    public class NewsFeedIdProvider
    {
        public List<string> ReadNewsIds { get; set; } = new List<string>();
    }
}
