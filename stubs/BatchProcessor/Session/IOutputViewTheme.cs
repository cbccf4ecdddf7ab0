// Stands in for the batch-processing designer's object model: IOutputViewTheme, the colours of an output view.
using System.Drawing;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public interface IOutputViewTheme
    {
        Color OutputViewBackColor { get; set; }

        Color OutputViewTextColor { get; set; }

        Color ErrorMessageColor { get; }

        Color WarningMessageColor { get; }

        Color InformationMessageColor { get; }

        Color TokenMessageColor { get; }

        Color ProcessingSummaryColor { get; }

        Color ProcessNameColor { get; }

        Color GetMessageTypeColor(OutputMessageType messageType);
    }
}
