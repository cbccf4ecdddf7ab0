/*
 * Plain data for one tag: its name, a comment, and whether the action removes it rather than
 * assigns it.
 */
namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class TagViewModel
  {
    #region Public Properties

    public string Name { get; set; }
    public string Comment { get; set; }
    public bool IsRemove { get; set; }

    #endregion Public Properties

    #region Public Constructors

    public TagViewModel()
    {
    }

    #endregion Public Constructors
  }
}
