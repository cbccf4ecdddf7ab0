namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    internal class QFScriptedCreatedPage : QFScriptedPageBase, ICreatedPage
    {
        /// <summary>
        /// A created page always starts from XML, so Update writes its changes back into that XML.
        /// </summary>
        internal QFScriptedCreatedPage(string pageXml) : base(pageXml)
        {
 
        }
    }
}
