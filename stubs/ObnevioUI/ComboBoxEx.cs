// Stands in for the maker's WinForms control kit (Obnevio.UI): ComboBoxEx, a combo box that fills its list
// on first use (drop-down or focus) from its DelayLoadData handlers, with an instruction text for an empty
// choice and items shown by their DisplayNameAttribute.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class ComboBoxEx : ComboBox
    {
        public event EventHandler<DelayLoadEventArgs> DelayLoadData;

        [DefaultValue(false)]
        public bool ShouldDelayLoad { get; set; }

        /// <summary>
        /// The text shown (in InstructionTextColor) while nothing is chosen.
        /// </summary>
        public string InstructionText { get; set; } = string.Empty;

        public System.Drawing.Color InstructionTextColor { get; set; } = System.Drawing.SystemColors.GrayText;

        /// <summary>
        /// Shows an item by its DisplayNameAttribute rather than its ToString.
        /// </summary>
        public bool UseDisplayNameAttributeToDisplay { get; set; }

        [DefaultValue(false)]
        public bool IsDataLoaded { get; set; }

        [DefaultValue(false)]
        public bool ShowMessageBoxOnDelayLoadError { get; set; }

        /// <summary>
        /// Data a caller hands to the DelayLoadData handlers.
        /// </summary>
        [Browsable(false)]
        public object UserDelayLoadData { get; set; }

        /// <summary>
        /// Fills the list from the DelayLoadData handlers unless it was filled already.
        /// </summary>
        public void LoadData()
        {
            if (!ShouldDelayLoad || IsDataLoaded)
            {
                return;
            }
            IsDataLoaded = true;
            DelayLoadEventArgs args = new DelayLoadEventArgs(UserDelayLoadData);
            try
            {
                DelayLoadData?.Invoke(this, args);
            }
            catch (Exception ex)
            {
                if (!ShowMessageBoxOnDelayLoadError)
                {
                    throw;
                }
                MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            BeginUpdate();
            Items.AddRange(args.Items.ToArray());
            EndUpdate();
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

        protected override void OnDropDown(EventArgs e)
        {
            LoadData();
            base.OnDropDown(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            LoadData();
            base.OnEnter(e);
        }

        public class DelayLoadEventArgs : EventArgs
        {
            public DelayLoadEventArgs(object userData)
            {
                UserData = userData;
            }

            public object UserData { get; private set; }

            internal List<object> Items { get; } = new List<object>();

            public void Add(object item)
            {
                Items.Add(item);
            }

            public void AddRange(IEnumerable<object> items)
            {
                Items.AddRange(items);
            }
        }
    }
}
