// Stands in for the maker's WinForms control kit (Obnevio.UI): ComboBoxEx's delay loading as the updater's
// conflict panels use it: with ShouldDelayLoad, the list is filled on first use (drop-down or focus) from the
// DelayLoadData handlers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public partial class ComboBoxEx
    {
        public event EventHandler<DelayLoadEventArgs> DelayLoadData;

        [DefaultValue(false)]
        public bool ShouldDelayLoad { get; set; }

        [DefaultValue(false)]
        public bool ShowMessageBoxOnDelayLoadError { get; set; }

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
            DelayLoadEventArgs args = new DelayLoadEventArgs();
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

        protected override void OnEnter(EventArgs e)
        {
            LoadData();
            base.OnEnter(e);
        }

        public class DelayLoadEventArgs : EventArgs
        {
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
