/*
 * Read-only description of a tag, holding its name, description, numeric ID and security-tag flag,
 * all set once by the constructor; ToString shows the name.
 */
namespace Obnevio.QuickFields.Connection
{
	public class TagDefinition
	{
		public string Name { get; private set; }

		public string Description { get; private set; }

		public int ID { get; private set; }

		public bool IsSecurityTag { get; private set; }

		public TagDefinition(string name, string description, int id, bool isSecurityTag)
		{
			Name = name;
			Description = description;
			IsSecurityTag = isSecurityTag;
			ID = id;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
