// Stands in for the batch-processing designer's object model: ClassManager, a session's document classes.
using System;
using System.Collections;
using System.Collections.Generic;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class ClassManager : IEnumerable<QFDocumentClass>
    {
        private readonly List<QFDocumentClass> classes = new List<QFDocumentClass>();

        public int Count
        {
            get { return classes.Count; }
        }

        public QFDocumentClass this[int index]
        {
            get { return classes[index]; }
        }

        /// <summary>
        /// The class of this name, or null.
        /// </summary>
        public QFDocumentClass this[string name]
        {
            get { return classes.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public void Add(QFDocumentClass documentClass)
        {
            classes.Add(documentClass);
        }

        public void Clear()
        {
            classes.Clear();
        }

        public T FindById<T>(int id) where T : DocumentClass
        {
            return classes.Find(c => c.Id == id) as T;
        }

        public bool Contains(DocumentClass documentClass)
        {
            return classes.Contains(documentClass as QFDocumentClass);
        }

        public IEnumerator<QFDocumentClass> GetEnumerator()
        {
            return classes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
