/// <summary>
/// Response body: per-file results and the search's elapsed time in milliseconds.
/// </summary>
public class SearchResponse
{
    public List<FileSearchResult> Results { get; set; } = new List<FileSearchResult>();
    public long ElapsedMilliseconds { get; set; } = 0;
}
