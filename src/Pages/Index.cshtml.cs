/*
 * Page model for the home page; its GET handler does nothing.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace FastSearchAPI.Pages;

public class IndexModel : PageModel
{
    public void OnGet()
    {
    }
}
