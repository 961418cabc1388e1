/*
 * Integration tests that host the whole app in memory through WebApplicationFactory and request
 * real URLs. The theory checks that each page answers 200 with its title, a marker text and the
 * layout's Privacy link. The fact switches to Production and posts malformed JSON to the search
 * API to reach the error page.
 */
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace FastSearchAPI.Tests;

public class PageTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> _factory;

    public PageTests(WebApplicationFactory<Program> factory) => _factory = factory;

    [Theory]
    [InlineData("/", "<title>Home page</title>", "Welcome")]
    [InlineData("/Privacy", "<title>Privacy Policy</title>", "privacy policy")]
    [InlineData("/search", "<title>Search</title>", "<textarea name=\"filePaths\"")]
    public async Task PageOpensInsideLayout(string url, string title, string text)
    {
        var response = await _factory.CreateClient().GetAsync(url);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var html = await response.Content.ReadAsStringAsync();
        Assert.Contains(title, html);
        Assert.Contains(text, html);
        // This link comes from the shared layout, so finding it shows the page was rendered inside
        // that layout.
        Assert.Contains("<a href=\"/Privacy\">Privacy</a>", html);
    }

    [Fact]
    public async Task UnhandledErrorShowsErrorPageOutsideDevelopment()
    {
        // The generic error page is expected outside Development, so the environment is set
        // explicitly.
        var client = _factory.WithWebHostBuilder(b => b.UseEnvironment("Production")).CreateClient();

        // A lone brace is malformed JSON, and the test expects it to end as a 500 rather than a
        // 400.
        var response = await client.PostAsync("/api/search", new StringContent("{", Encoding.UTF8, "application/json"));

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("An error occurred while processing your request.", await response.Content.ReadAsStringAsync());
    }
}
