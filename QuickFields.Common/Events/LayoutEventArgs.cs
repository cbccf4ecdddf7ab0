using System;

namespace Obnevio.QuickFields.Events
{
    /// <summary>
    /// A layout setting of a named layout (empty: the main one) and its value.
    /// </summary>
    public class LayoutEventArgs : EventArgs
    {
        public LayoutEventArgs(string layoutName, LayoutChangeType changeType, object data)
        {
            LayoutName = layoutName;
            ChangeType = changeType;
            Data = data;
        }

        public string LayoutName { get; private set; }

        public LayoutChangeType ChangeType { get; private set; }

        public object Data { get; set; }
    }
}
