namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// A repository tag as the client shows it: the connection library's tag definition.
    /// </summary>
    public class TagDefinition : Connection.TagDefinition
    {
        public TagDefinition(string name, string description, int id, bool isSecurityTag)
            : base(name, description, id, isSecurityTag)
        {
        }

        /// <summary>
        /// A tag the metadata pane does not list.
        /// </summary>
        public bool IsHidden { get; set; }
    }
}
