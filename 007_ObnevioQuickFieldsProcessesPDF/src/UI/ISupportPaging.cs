/*
 * Lets a control be switched to a given page and report its current page.
 */
namespace Obnevio.QuickFields.Processes.PDF.UI
{
    public interface ISupportPaging
    {
        void UpdateControlBasedOnPage(int page);

        int CurrentPage { get;}
    }
}
