namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    class QFImage
    {
        /// <summary>
        /// This class has no members or behaviour.
        /// </summary>
        public QFImage()
        {
        }
    }
}
