/// <summary>
/// Request body: file patterns, text to find, and an optional per-file match cap.
/// </summary>
public class SearchRequest
{
    public string[] FilePaths { get; set; }
    public string SearchText { get; set; }
    public int? MaxMatchesPerFile { get; set; }
}
