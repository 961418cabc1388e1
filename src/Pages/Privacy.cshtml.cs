/*
 * Page model for the privacy page; its GET handler does nothing.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace FastSearchAPI.Pages;

public class PrivacyModel : PageModel
{
    public void OnGet()
    {
    }
}
