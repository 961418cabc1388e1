/*
 * Starts a web app serving Razor pages plus POST /api/search. The endpoint expands each path
 * pattern into files in its directory, then scans every file's lines in parallel for a
 * case-insensitive substring after stripping HTML-like tags. Each hit keeps its line number,
 * cleaned text and starting byte offset. Results collect in thread-safe bags and return as JSON
 * with the elapsed time.
 */
using System.Diagnostics;
using System.Collections.Concurrent;

public class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        // Add services to the container.
        builder.Services.AddRazorPages();

        var app = builder.Build();

        app.MapPost("/api/search", async context => {
            var request = await context.Request.ReadFromJsonAsync<SearchRequest>();
            // FilePaths and SearchText are required; MaxMatchesPerFile may be omitted.
            if (request == null || request.FilePaths == null || request.SearchText == null)
            {
                context.Response.StatusCode = 400;
                await context.Response.WriteAsync("Invalid request");
                return;
            }

            var response = new SearchResponse();
            var sw = Stopwatch.StartNew();

            // Use parallel processing for multiple file patterns
            var fileResults = new ConcurrentBag<FileSearchResult>();

            // Patterns run concurrently, and files within each pattern run concurrently too, so
            // results from all of them land in one shared ConcurrentBag.
            await Parallel.ForEachAsync(request.FilePaths, async (filePattern, ct) =>
            {
                try
                {
                    // Get directory path and file pattern
                    var directory = System.IO.Path.GetDirectoryName(filePattern);
                    var pattern = System.IO.Path.GetFileName(filePattern);
                    
                    if (string.IsNullOrEmpty(directory))
                        directory = Directory.GetCurrentDirectory();

                    // Use EnumerateFiles for better performance with large directories
                    var matchingFiles = Directory.EnumerateFiles(directory, pattern);
                    
                    // Only files directly in the directory are enumerated, not those in
                    // subdirectories.
                    await Parallel.ForEachAsync(matchingFiles, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, async (filePath, ct) =>
                    {
                        var fileResult = new FileSearchResult { FilePath = filePath };

                        try
                        {
                            // The file is read twice: as decoded lines for matching and as raw
                            // bytes for working out where each line starts.
                            var fileContent = await File.ReadAllLinesAsync(filePath, ct);
                            var rawBytes = await File.ReadAllBytesAsync(filePath, ct);
                            // The lazy pattern removes each <...> span within one line; a tag that
                            // spans lines stays.
                            Func<string, string> stripHtmlTags = s => System.Text.RegularExpressions.Regex.Replace(s, "<.*?>", string.Empty);
                            var lineOffsets = new long[fileContent.Length];
                            // The line reader drops a UTF-8 byte order mark, so the first line
                            // starts after its bytes.
                            long bytePosition = rawBytes.AsSpan().StartsWith(System.Text.Encoding.UTF8.Preamble) ? System.Text.Encoding.UTF8.Preamble.Length : 0;
                            for (var i = 0; i < fileContent.Length; i++)
                            {
                                lineOffsets[i] = bytePosition;
                                bytePosition += System.Text.Encoding.UTF8.GetByteCount(fileContent[i]);
                                // Skip the terminator: for "ab\r\ncd", line ab ends at byte 2
                                // where \r\n follows, adding 2, so cd starts at 4; the bounds test
                                // keeps the lookahead inside the array.
                                bytePosition += bytePosition + 1 < rawBytes.Length && rawBytes[bytePosition] == '\r' && rawBytes[bytePosition + 1] == '\n' ? 2 : 1; // CRLF or a one-byte newline
                            }

                            // Process lines in parallel for large files
                            var lineMatches = new ConcurrentBag<SearchResultItem>();
                            
                            await Parallel.ForEachAsync(
                                fileContent.Select((line, index) => (line, index)), 
                                new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, 
                                async (item, ct) =>
                                {
                                    var (line, index) = item;
                                    var cleanLine = stripHtmlTags(line);
                                    
                                    // Matching is ordinal and case-insensitive on the stripped
                                    // line; an empty search text matches every line.
                                    if (cleanLine.Contains(request.SearchText, StringComparison.OrdinalIgnoreCase))
                                    {
                                        lineMatches.Add(new SearchResultItem
                                        {
                                            LineNumber = index + 1,
                                            LineText = cleanLine,
                                            BytePosition = lineOffsets[index]
                                        });
                                    }
                                }
                            );

                            // Lines finish in any order, so sorting by line number comes before
                            // the cap; a null cap means unlimited, and zero leaves no matches.
                            var matches = lineMatches.OrderBy(m => m.LineNumber)
                                               .Take(request.MaxMatchesPerFile ?? int.MaxValue)
                                               .ToList();
                            
                            if (matches.Count > 0)
                                fileResult.Matches = matches;
                        }
                        catch (Exception ex)
                        {
                            fileResult.Error = ex.Message;
                        }

                        // Files with neither matches nor an error are left out of the response.
                        if (fileResult.Matches != null || fileResult.Error != null)
                            fileResults.Add(fileResult);
                    });
                }
                catch (Exception ex)
                {
                    // Failures outside the per-file try, such as enumerating a missing directory,
                    // become one error entry named by the pattern.
                    fileResults.Add(new FileSearchResult 
                    { 
                        FilePath = filePattern,
                        Error = $"Error processing pattern {filePattern}: {ex.Message}"
                    });
                }
            });

            // Result order follows the bag, not the request, and the timing excludes writing the
            // JSON.
            response.Results = fileResults.ToList();
            sw.Stop();
            response.ElapsedMilliseconds = sw.ElapsedMilliseconds;

            context.Response.ContentType = "application/json";
            await context.Response.WriteAsJsonAsync(response);
        });

        // Configure the HTTP request pipeline.
        if (!app.Environment.IsDevelopment())
        {
            // Outside development, unhandled exceptions go to the Error page.
            app.UseExceptionHandler("/Error");
        }
        app.UseStaticFiles();

        app.UseRouting();

        app.UseAuthorization();

        app.MapRazorPages();

        app.Run();
    }
}
