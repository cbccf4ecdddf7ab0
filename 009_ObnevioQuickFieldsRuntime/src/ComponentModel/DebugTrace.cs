/*
 * Gives a runtime item a trace name: GetName uses the item's Name token when present and otherwise
 * numbers it from a static counter shared by all instances; the constructor, Write and Dispose do
 * nothing.
 */
using System;

namespace Obnevio.QuickFields.Runtime.ComponentModel
{
    internal class DebugTrace : IDisposable
    {
        #region Fields

        private static int counter = 0;
        private readonly string name;
        private const string docName = "Item {0}";

        #endregion

        #region Constructors/finalizers

        public DebugTrace(RuntimeItem item)
        {
        }

        #endregion

        #region Methods

        public void Write(string message)
        {
        }

        public void Dispose()
        {
        }

        private string GetName(RuntimeItem item)
        {
            // A null item or one without a Name token falls through to the numbered name.
            if (item != null && item.ContainsToken("Name"))
                return item.GetToken("Name").ToString();
            // Pre-increment makes the first unnamed item "Item 1", the next "Item 2", across all
            // instances.
            return string.Format(docName, ++counter);
        }

        #endregion
    }
}
