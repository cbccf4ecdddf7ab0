/*
 * Delete-document post-processing action with no saved settings; Serialize writes a PostProcess
 * element with an empty Properties child.
 */
using System.Xml;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class DeleteActionViewModel : ActionBaseViewModel
  {
    #region Private Constants

    private const string PostProcess = "PostProcess";

    #endregion Private Constants

    #region Public Constructors

    public DeleteActionViewModel() : base(ActionType.DeleteDocument)
    {
    }

    #endregion Public Constructors


    #region Public Properties

    public bool ConfirmDeletion { get; set; }

    #endregion Public Properties

    #region Public Methods

    public override void Deserialize(XmlReader reader)
    {
      // With the reader on the PostProcess start tag, the two reads step onto the empty Properties
      // element and past it, and ReadEndElement consumes the PostProcess end tag.
      reader.Read();
      reader.Read();
      reader.ReadEndElement();
    }

    public override void Serialize(XmlWriter writer)
    {
      writer.WriteStartElement(PostProcess);
      writer.WriteAttributeString("Type", "DeleteAction");
      writer.WriteStartElement(Properties);

      writer.WriteEndElement();
      writer.WriteEndElement();
    }

    #endregion Public Methods
  }
}
