// Stands in for the maker's database lookup library: Obnevio.Project.Data criteria (table, columns,
// conditions and custom queries of a lookup), read from the process XML.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace Obnevio.Project.Data
{
    public class Table
    {
        public Table(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Column
    {
        public Column(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// One condition: the column equals the value (which may hold tokens until resolved).
    /// </summary>
    public class Criterion
    {
        public Criterion(Column column, string value)
        {
            Column = column;
            Value = value;
        }

        public Column Column { get; private set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// A named value of a custom query (the query names it as @Name).
    /// </summary>
    public class InputParameter
    {
        public InputParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// What a lookup selects: the rows of Table where every criterion holds, or the rows of a custom
    /// query given its parameters. XML form:
    /// &lt;Criteria Table="t"&gt;&lt;Criterion Column="c"&gt;value&lt;/Criterion&gt;...
    /// [&lt;CustomQuery&gt;sql&lt;/CustomQuery&gt;&lt;InputParameter Name="p"&gt;value&lt;/InputParameter&gt;...]&lt;/Criteria&gt;
    /// </summary>
    public class Criteria : Collection<Criterion>
    {
        public Criteria()
        {
            CustomCriteriaParameters = new List<InputParameter>();
        }

        /// <summary>
        /// A copy whose criterion and parameter values can be changed without touching the original.
        /// </summary>
        public Criteria(Criteria other)
            : this()
        {
            Table = other.Table;
            CustomQuery = other.CustomQuery;
            foreach (Criterion criterion in other)
            {
                Add(new Criterion(criterion.Column, criterion.Value));
            }
            CustomCriteriaParameters.AddRange(other.CustomCriteriaParameters.Select(p => new InputParameter(p.Name, p.Value)));
        }

        public Table Table { get; set; }

        public string CustomQuery { get; set; }

        public bool HasCustomQuery => !string.IsNullOrWhiteSpace(CustomQuery);

        public List<InputParameter> CustomCriteriaParameters { get; private set; }

        /// <summary>
        /// Reads the Criteria element the reader is on and leaves the reader after it; if the reader
        /// is on another element nothing is read.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader.Name != "Criteria")
            {
                return;
            }
            string table = reader.GetAttribute("Table");
            if (!string.IsNullOrEmpty(table))
            {
                Table = new Table(table);
            }
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.Read();
            while (reader.NodeType == XmlNodeType.Element)
            {
                switch (reader.Name)
                {
                    case "Criterion":
                        string column = reader.GetAttribute("Column");
                        Add(new Criterion(new Column(column), reader.ReadElementContentAsString()));
                        break;
                    case "CustomQuery":
                        CustomQuery = reader.ReadElementContentAsString();
                        break;
                    case "InputParameter":
                        string name = reader.GetAttribute("Name");
                        CustomCriteriaParameters.Add(new InputParameter(name, reader.ReadElementContentAsString()));
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }
            reader.ReadEndElement();
        }
    }
}
