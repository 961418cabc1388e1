/*
 * Backs the search page with a GET handler that does no work.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace FastSearchAPI.Pages;

public class SearchModel : PageModel
{
    public void OnGet()
    {
    }
}
