/// <summary>
/// Per-file outcome: the matched lines, or an error message when reading the file or its pattern
/// failed.
/// </summary>
public class FileSearchResult
{
    public string? FilePath { get; set; }
    public List<SearchResultItem>? Matches { get; set; }
    public string? Error { get; set; }
}
