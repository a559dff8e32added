/*
 * Plain news entry: id, title, date and URL, all kept as strings.
 */
namespace FenleTra.T4RDock.Models
{
    public class NewsItemModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Date { get; set; }
        public string Url { get; set; }
    }
}
