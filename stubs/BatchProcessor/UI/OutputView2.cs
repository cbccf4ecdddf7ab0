// Stands in for the batch-processing designer's controls: OutputView2, a read-only rich text log of coloured
// messages (colours from its Theme, else its own), with links and "save as text".
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.BatchProcessor.UI
{
    public class OutputView2 : RichTextBox
    {
        private readonly Dictionary<OutputMessageType, string> customizeMessages = new Dictionary<OutputMessageType, string>();
        private readonly List<OutputMessage> messages = new List<OutputMessage>();

        public bool AllowCustomizeErrors { get; set; }
        public bool AllowCustomizeFont { get; set; }
        public bool AllowCustomizeMessages { get; set; }
        public bool AllowCustomizeProcessingSummaries { get; set; }
        public bool AllowCustomizeProcessNames { get; set; }
        public bool AllowCustomizeTokens { get; set; }
        public bool AllowCustomizeWarnings { get; set; }
        public bool AutoAddNewLineBetweenMessages { get; set; }
        public bool AutoSave { get; set; }
        public int AutoSaveFrequency { get; set; }
        public string AutoSavePath { get; set; }
        public bool AutoShowEnabled { get; set; }
        public bool HighlightProcessNames { get; set; }
        public bool HighlightTokens { get; set; }
        public string Title { get; set; }
        public bool UseColors { get; set; } = true;
        public Color ErrorColor { get; set; } = Color.Red;
        public Color WarningColor { get; set; } = Color.OrangeRed;
        public Color InformationColor { get; set; } = Color.Black;
        public Color TokenColor { get; set; } = Color.Gray;
        public Color ProcessingSummaryColor { get; set; } = Color.DarkBlue;
        public Color ProcessNameColor { get; set; } = Color.DarkGreen;

        public IOutputViewTheme Theme { get; set; }

        /// <summary>
        /// The messages added so far.
        /// </summary>
        public IList<OutputMessage> Messages
        {
            get { return messages; }
        }

        public void AddMessage(OutputMessage message)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => AddMessage(message)));
                return;
            }
            messages.Add(message);
            SelectionStart = TextLength;
            SelectionLength = 0;
            SelectionColor = UseColors ? GetColor(message.MessageType) : ForeColor;
            AppendText(message.Text + "\n" + (AutoAddNewLineBetweenMessages ? "\n" : string.Empty));
        }

        /// <summary>
        /// The text of the colour menu entry for a message type.
        /// </summary>
        public void SetCustomizeColorMessage(OutputMessageType messageType, string text)
        {
            customizeMessages[messageType] = text;
        }

        /// <summary>
        /// Rebuilds the context menu: one entry per customizable message type.
        /// </summary>
        public void ResetCustomizeColorMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (string text in customizeMessages.Values)
            {
                menu.Items.Add(text);
            }
            ContextMenuStrip = menu;
        }

        public void SaveToText(string fileName)
        {
            File.WriteAllText(fileName, Text);
        }

        private Color GetColor(OutputMessageType type)
        {
            if (Theme != null)
            {
                return Theme.GetMessageTypeColor(type);
            }
            switch (type)
            {
                case OutputMessageType.Error:
                case OutputMessageType.Conflict:
                    return ErrorColor;
                case OutputMessageType.Warning:
                case OutputMessageType.Modified:
                    return WarningColor;
                case OutputMessageType.Token:
                    return TokenColor;
                case OutputMessageType.ProccessingSummary:
                    return ProcessingSummaryColor;
                case OutputMessageType.ProcessName:
                    return ProcessNameColor;
                default:
                    return InformationColor;
            }
        }
    }
}
