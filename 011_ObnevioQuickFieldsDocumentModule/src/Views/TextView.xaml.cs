/*
 * Sets the control's FlowDirection from a DocumentViewModel's page text each time the data context
 * changes. The view switches to RightToLeft as soon as one of the first 50 characters passes
 * IsRightToLeftCharacter. Otherwise it uses LeftToRight. For any other data context the current
 * direction is left as it is.
 */
using System.Windows;
using System.Windows.Controls;
using Obnevio.QuickFields.DocumentModule.ViewModels;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    /// <summary>
    /// Interaction logic for TextView.xaml
    /// </summary>
    public partial class TextView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextView"/> class.
        /// </summary>
        public TextView()
        {
            InitializeComponent();
            // The direction is worked out only here, on a data context change.
            DataContextChanged += new DependencyPropertyChangedEventHandler(this.TextView_DataContextChanged);
        }

        private void TextView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A data context of another type, or null, leaves FlowDirection as it was set last.
            if ((DataContext != null) && (DataContext is DocumentViewModel))
            {
                string text = (DataContext as DocumentViewModel).PageText;
                // Null, empty or whitespace-only text skips the scan and ends up LeftToRight.
                if (!string.IsNullOrWhiteSpace(text))
                {
                    // look at the first 50 characters
                    int count = 0;
                    foreach (char c in text)
                    {
                        // Count is raised before the test, so characters 1 to 50 are checked and
                        // the 51st breaks. Example: 60 characters with the only Hebrew letter at
                        // position 55 give LeftToRight.
                        if (++count > 50)
                        {
                            break;
                        }

                        if (IsRightToLeftCharacter(c))
                        {
                            // The first right-to-left character decides, and returning skips the
                            // LeftToRight default below.
                            FlowDirection = FlowDirection.RightToLeft;
                            return;
                        }
                    }
                }

                // Reached when no scanned character is right-to-left or the text is blank.
                FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Tests one UTF-16 char against fixed code point ranges and single values. Any value
        /// matched by no branch keeps the default false.
        /// </summary>
        private bool IsRightToLeftCharacter(char c)
        {
            bool isRTL = false;
            if ((c >= 0x5BE) && (c <= 0x10B7F))   // skip over most western characters
            {
                // Example: 0x5D0 falls in 0x5D0–0x5EA and is true, while 0x5BF matches no listed
                // value and is false.
                if (c <= 0x85E)   // Hebrew, Arabic, Syriac, Thaana and neighbouring scripts
                {
                    isRTL = (c == 0x5BE) || (c == 0x5C0) || (c == 0x5C3) || (c == 0x5C6) ||
                        ((0x5D0 <= c) && (c <= 0x5EA)) ||
                        ((0x5F0 <= c) && (c <= 0x5F4)) ||
                        (c == 0x608) || (c == 0x60B) || (c == 0x60D) || (c == 0x61B) ||
                        ((0x61E <= c) && (c <= 0x64A)) ||
                        ((0x66D <= c) && (c <= 0x66F)) ||
                        ((0x671 <= c) && (c <= 0x6D5)) ||
                        ((0x6E5 <= c) && (c <= 0x6E6)) ||
                        ((0x6EE <= c) && (c <= 0x6EF)) ||
                        ((0x6FA <= c) && (c <= 0x70D)) ||
                        (c == 0x710) ||
                        ((0x712 <= c) && (c <= 0x72F)) ||
                        ((0x74D <= c) && (c <= 0x7A5)) ||
                        (c == 0x7B1) ||
                        ((0x7C0 <= c) && (c <= 0x7EA)) ||
                        ((0x7F4 <= c) && (c <= 0x7F5)) ||
                        (c == 0x7FA) ||
                        ((0x800 <= c) && (c <= 0x815)) ||
                        (c == 0x81A) || (c == 0x824) || (c == 0x828) ||
                        ((0x830 <= c) && (c <= 0x83E)) ||
                        ((0x840 <= c) && (c <= 0x858)) ||
                        (c == 0x85E);
                }
                else if (c == 0x200F)
                {
                    // Between 0x85F and 0xFB1C, this is the only value reported as right-to-left.
                    isRTL = true;  // right to left mark
                }
                else if (c >= 0xFB1D)
                {
                    // Hebrew and Arabic presentation forms
                    isRTL = (c == 0xFB1D) ||
                        ((0xFB1F <= c) && (c <= 0xFB28)) ||
                        ((0xFB2A <= c) && (c <= 0xFB36)) ||
                        ((0xFB38 <= c) && (c <= 0xFB3C)) ||
                        (c == 0xFB3E) ||
                        ((0xFB40 <= c) && (c <= 0xFB41)) ||
                        ((0xFB43 <= c) && (c <= 0xFB44)) ||
                        ((0xFB46 <= c) && (c <= 0xFBC1)) ||
                        ((0xFBD3 <= c) && (c <= 0xFD3D)) ||
                        ((0xFD50 <= c) && (c <= 0xFD8F)) ||
                        ((0xFD92 <= c) && (c <= 0xFDC7)) ||
                        ((0xFDF0 <= c) && (c <= 0xFDFC)) ||
                        ((0xFE70 <= c) && (c <= 0xFE74)) ||
                        ((0xFE76 <= c) && (c <= 0xFEFC)) ||

                        // historic right to left scripts
                        ((0x10800 <= c) && (c <= 0x10805)) ||
                        (c == 0x10808) ||
                        ((0x1080A <= c) && (c <= 0x10835)) ||
                        ((0x10837 <= c) && (c <= 0x10838)) ||
                        (c == 0x1083C) ||
                        ((0x1083F <= c) && (c <= 0x10855)) ||
                        ((0x10857 <= c) && (c <= 0x1085F)) ||
                        ((0x10900 <= c) && (c <= 0x1091B)) ||
                        ((0x10920 <= c) && (c <= 0x10939)) ||
                        (c == 0x1093F) ||
                        (c == 0x10A00) ||
                        ((0x10A10 <= c) && (c <= 0x10A13)) ||
                        ((0x10A15 <= c) && (c <= 0x10A17)) ||
                        ((0x10A19 <= c) && (c <= 0x10A33)) ||
                        ((0x10A40 <= c) && (c <= 0x10A47)) ||
                        ((0x10A50 <= c) && (c <= 0x10A58)) ||
                        ((0x10A60 <= c) && (c <= 0x10A7F)) ||
                        ((0x10B00 <= c) && (c <= 0x10B35)) ||
                        ((0x10B40 <= c) && (c <= 0x10B55)) ||
                        ((0x10B58 <= c) && (c <= 0x10B72)) ||
                        ((0x10B78 <= c) && (c <= 0x10B7F));
                }
            }

            // False covers both values outside the outer range and values inside it that match no
            // listed range.
            return isRTL;
        }

    }
}
