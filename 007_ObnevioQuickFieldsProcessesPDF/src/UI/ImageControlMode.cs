using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
  /// <summary>
  /// Image editing mode: none, pan mode, selecting mode.
  /// </summary>
  public enum ImageControlMode
  {
    #pragma warning disable 1591
    /// <summary>None</summary>
    None,
    /// <summary>PanMode</summary>
    PanMode,    
    /// <summary>SelectMode</summary>
    SelectMode  
    #pragma warning restore 1591
  };

  /// <summary>
  /// Lets an image subject report the name it is known by.
  /// </summary>
  internal interface IImageSubjectIndentifier
  {
    /// <summary>
    /// Returns the name identifying this subject.
    /// </summary>
    string GetSubjectName();
  }
}
