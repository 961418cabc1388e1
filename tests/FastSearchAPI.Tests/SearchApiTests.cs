/*
 * Integration tests for POST /api/search that write real files into a temporary directory and send
 * glob patterns pointing at them. The search test checks the 1-based line numbers, the UTF-8 byte
 * offsets, the tag-stripped line text and the per-file match limit. It also checks that a pattern
 * with no directory yields an error entry.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace FastSearchAPI.Tests;

public class SearchApiTests : IClassFixture<WebApplicationFactory<Program>>, IDisposable
{
    private readonly HttpClient _client;
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty directory.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

    public SearchApiTests(WebApplicationFactory<Program> factory) => _client = factory.CreateClient();

    /// <summary>
    /// Recursive delete also removes the subdirectories created by Write.
    /// </summary>
    public void Dispose() => Directory.Delete(_dir, true);

    private string Write(string name, string content)
    {
        var path = Path.Combine(_dir, name);
        // Creates nested folders such as "a" before writing.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        return path;
    }

    /// <summary>
    /// Gives the UTF-8 byte offset where the line starts. For two, the BOM (3), é (2), space (1), ü
    /// (2) and CRLF (2) put "&lt;p&gt;" at byte 10.
    /// </summary>
    private static long BytePosition(string content, string line) =>
        Encoding.UTF8.GetByteCount(content[..content.IndexOf(line)]);

    [Fact]
    public async Task SearchFindsMatchingLinesAcrossPatterns()
    {
        // "say <b>wor</b>ld ok" should match only after tags are stripped. "world again" is left
        // out because the limit is 2.
        var one = "alpha\nHello WORLD\nsay <b>wor</b>ld ok\nworld again\n";
        var two = "\uFEFFé ü\r\n<p>The World</p>\r\n";
        var onePath = Write("a/one.txt", one);
        // A file with no match is expected to be absent from the results.
        Write("a/none.txt", "nothing here\n");
        var twoPath = Write("b/two.html", two);
        // The "missing" directory does not exist, so this pattern should come back with an error.
        var missing = Path.Combine(_dir, "missing", "*.txt");

        var response = await _client.PostAsJsonAsync("/api/search", new
        {
            filePaths = new[] { Path.Combine(_dir, "a", "*.txt"), Path.Combine(_dir, "b", "*.html"), missing },
            searchText = "world",
            maxMatchesPerFile = 2
        });

        response.EnsureSuccessStatusCode();
        var results = (await response.Content.ReadFromJsonAsync<SearchResponse>())!.Results.ToDictionary(r => r.FilePath!);
        // Keys are sorted because result order is not asserted.
        Assert.Equal(new[] { onePath, twoPath, missing }.Order(), results.Keys.Order());

        var oneMatches = results[onePath].Matches!;
        Assert.Equal(new[] { 2, 3 }, oneMatches.Select(m => m.LineNumber));
        Assert.Equal(new[] { "Hello WORLD", "say world ok" }, oneMatches.Select(m => m.LineText));
        Assert.Equal(new[] { BytePosition(one, "Hello"), BytePosition(one, "say") }, oneMatches.Select(m => m.BytePosition));

        var twoMatch = Assert.Single(results[twoPath].Matches!);
        Assert.Equal((2, "The World", BytePosition(two, "<p>")), (twoMatch.LineNumber, twoMatch.LineText, twoMatch.BytePosition));

        Assert.Null(results[missing].Matches);
        Assert.Contains("missing", results[missing].Error);
    }

    [Fact]
    public async Task SearchWithoutSearchTextIsInvalid()
    {
        // With no searchText, a 400 response with a plain-text body is expected.
        var response = await _client.PostAsJsonAsync("/api/search", new { filePaths = new[] { Path.Combine(_dir, "*.txt") } });

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("Invalid request", await response.Content.ReadAsStringAsync());
    }
}
