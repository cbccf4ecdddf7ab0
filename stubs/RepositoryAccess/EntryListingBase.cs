// Stands in for the repository SDK's entry listing (Obnevio.RepositoryAccess.EntryListingBase): rows are 1-based.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obnevio.RepositoryAccess
{
    public abstract class EntryListingBase : IDisposable
    {
        private readonly List<Dictionary<SystemColumn, object>> rows;

        protected EntryListingBase(List<Dictionary<SystemColumn, object>> rows)
        {
            this.rows = rows;
        }

        public int RowCount => rows.Count;

        public object GetDatum(int row, SystemColumn column)
        {
            if (row < 1 || row > rows.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(row));
            }
            object value;
            if (!rows[row - 1].TryGetValue(column, out value))
            {
                throw new ArgumentException("The column " + column + " is not in the listing.");
            }
            return value;
        }

        public string GetDatumAsString(int row, SystemColumn column)
        {
            return Convert.ToString(GetDatum(row, column), CultureInfo.CurrentCulture) ?? string.Empty;
        }

        public void Dispose()
        {
        }
    }
}
