/*
 * A grid column whose cells are checked-list-with-tokens cells, with one such cell as its default
 * template. Assigning any other cell type as template throws InvalidCastException; null is passed
 * through to the base. ToString reports the column's name and index.
 */
using System.Text;
using System.Windows.Forms;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    public class DataGridViewCheckedListWithTokensMenuColumn : DataGridViewColumn
    {
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                if (value != null &&
                !(value is DataGridViewCheckedListWithTokensMenuCell))
                {
                    throw new System.InvalidCastException("Must be a DataGridViewCheckedListBoxCell");
                }

                base.CellTemplate = value;
            }
        }

        public DataGridViewCheckedListWithTokensMenuColumn() : base(new DataGridViewCheckedListWithTokensMenuCell()) { }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(64);
            sb.Append("DataGridViewCheckedListBoxColumn { Name=");
            sb.Append(Name);
            sb.Append(", Index=");
            // The index is formatted with the current culture.
            sb.Append(Index.ToString(System.Globalization.CultureInfo.CurrentCulture));
            sb.Append(" }");
            return sb.ToString();
        }
    }
}
