// Stand-in for the Atom.NET library (Atom.Core): parses an Atom feed's entries for real,
// with only the members that GSN calls.
using System.Collections.Generic;
using System.Xml;
using Atom.Core.Collections;

namespace Atom.Core
{
    public class AtomFeed
    {
        public AtomEntryCollection Entries = new AtomEntryCollection();

        public static AtomFeed LoadXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            AtomFeed feed = new AtomFeed();
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.LocalName == "entry")
                    feed.Entries.Add(new AtomEntry(node));
            }
            return feed;
        }
    }

    public class AtomEntry
    {
        public string Id;
        public AtomPersonConstruct Author = new AtomPersonConstruct();
        public AtomContentConstruct Title = new AtomContentConstruct();
        public AtomContentConstruct Summary = new AtomContentConstruct();

        internal AtomEntry(XmlNode node)
        {
            Id = text(node, "id");
            Title.Content = text(node, "title");
            Summary.Content = text(node, "summary");
            XmlNode author = child(node, "author");
            if (author != null)
            {
                Author.Name = text(author, "name");
                Author.Email = text(author, "email");
            }
        }

        private static XmlNode child(XmlNode node, string name)
        {
            foreach (XmlNode c in node.ChildNodes)
            {
                if (c.LocalName == name)
                    return c;
            }
            return null;
        }

        private static string text(XmlNode node, string name)
        {
            XmlNode c = child(node, name);
            return c == null ? null : c.InnerText;
        }
    }

    public class AtomPersonConstruct
    {
        public string Name;
        public string Email;
    }

    public class AtomContentConstruct
    {
        public string Content;
    }
}

namespace Atom.Core.Collections
{
    public class AtomEntryCollection : List<AtomEntry>
    {
    }
}
