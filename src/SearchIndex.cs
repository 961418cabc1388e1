/// <summary>
/// Pairs a file hash string with lists of result items keyed by string.
/// </summary>
public class SearchIndex
{
    public string FileHash { get; set; }
    public Dictionary<string, List<SearchResultItem>> IndexedResults { get; set; } = new Dictionary<string, List<SearchResultItem>>();
}
