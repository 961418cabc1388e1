/// <summary>
/// One matching line: its 1-based number, tag-stripped text, and starting byte offset.
/// </summary>
public class SearchResultItem
{
    public int LineNumber { get; set; }
    public string LineText { get; set; }
    public long BytePosition { get; set; }
}
