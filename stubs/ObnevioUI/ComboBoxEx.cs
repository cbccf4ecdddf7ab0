// Stands in for the maker's WinForms control kit (Obnevio.UI): ComboBoxEx, a combo box with an
// instruction text shown while nothing is chosen and items whose data can be loaded on first drop-down.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public partial class ComboBoxEx : ComboBox
    {
        public ComboBoxEx()
        {
            InstructionText = string.Empty;
            InstructionTextColor = SystemColors.GrayText;
        }

        public string InstructionText { get; set; }

        public Color InstructionTextColor { get; set; }

        /// <summary>
        /// False until UserDelayLoadData ran (on the first drop-down).
        /// </summary>
        public bool IsDataLoaded { get; set; }

        /// <summary>
        /// Fills the items on the first drop-down; null when the items are filled up front.
        /// </summary>
        public EventHandler UserDelayLoadData { get; set; }

        /// <summary>
        /// Shows an item by its DisplayNameAttribute rather than its ToString.
        /// </summary>
        public bool UseDisplayNameAttributeToDisplay { get; set; }

        protected override void OnDropDown(EventArgs e)
        {
            if (!IsDataLoaded && UserDelayLoadData != null)
            {
                UserDelayLoadData(this, EventArgs.Empty);
                IsDataLoaded = true;
            }
            LoadData();
            base.OnDropDown(e);
        }

        protected override void OnFormat(ListControlConvertEventArgs e)
        {
            if (UseDisplayNameAttributeToDisplay && e.ListItem != null)
            {
                var attribute = (DisplayNameAttribute)Attribute.GetCustomAttribute(e.ListItem.GetType(), typeof(DisplayNameAttribute));
                if (attribute != null)
                {
                    e.Value = attribute.DisplayName;
                    return;
                }
            }
            base.OnFormat(e);
        }
    }
}
