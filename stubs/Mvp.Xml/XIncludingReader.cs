// Stand-in for Mvp.Xml (Mvp.Xml.XInclude), which is not served here: only the members LineView calls.
// Each xi:include element (parse="xml", the default) is replaced by the root element of the file
// that its href names, resolved against the including element's base URI, recursively.
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Mvp.Xml.XInclude
{
    public class XIncludingReader : XmlReader
    {
        private static readonly XName IncludeName = XName.Get("include", "http://www.w3.org/2001/XInclude");
        private readonly XmlReader _reader;

        public XIncludingReader(XmlReader reader)
        {
            XDocument document = XDocument.Load(reader, LoadOptions.SetBaseUri);
            reader.Close();
            Expand(document.Root);
            _reader = document.CreateReader();
        }

        private static void Expand(XElement root)
        {
            // Each include is loaded as XML, ignoring parse, xpointer and xi:fallback, which the
            // library honours.
            foreach (XElement include in root.Descendants(IncludeName).ToList())
            {
                Uri baseUri = string.IsNullOrEmpty(include.BaseUri) ? null : new Uri(include.BaseUri);
                Uri href = new XmlUrlResolver().ResolveUri(baseUri, (string)include.Attribute("href"));
                XDocument included = XDocument.Load(href.AbsoluteUri, LoadOptions.SetBaseUri);
                // A file that includes itself, directly or through others, recurses without end
                // here, where the library detects circular inclusion and throws.
                Expand(included.Root);
                include.ReplaceWith(included.Root);
            }
        }

        public override int AttributeCount => _reader.AttributeCount;
        public override string BaseURI => _reader.BaseURI;
        public override int Depth => _reader.Depth;
        public override bool EOF => _reader.EOF;
        public override bool IsEmptyElement => _reader.IsEmptyElement;
        public override string LocalName => _reader.LocalName;
        public override string NamespaceURI => _reader.NamespaceURI;
        public override XmlNameTable NameTable => _reader.NameTable;
        public override XmlNodeType NodeType => _reader.NodeType;
        public override string Prefix => _reader.Prefix;
        public override ReadState ReadState => _reader.ReadState;
        public override string Value => _reader.Value;
        public override string GetAttribute(int i) => _reader.GetAttribute(i);
        public override string GetAttribute(string name) => _reader.GetAttribute(name);
        public override string GetAttribute(string name, string namespaceURI) => _reader.GetAttribute(name, namespaceURI);
        public override string LookupNamespace(string prefix) => _reader.LookupNamespace(prefix);
        public override bool MoveToAttribute(string name) => _reader.MoveToAttribute(name);
        public override bool MoveToAttribute(string name, string ns) => _reader.MoveToAttribute(name, ns);
        public override bool MoveToElement() => _reader.MoveToElement();
        public override bool MoveToFirstAttribute() => _reader.MoveToFirstAttribute();
        public override bool MoveToNextAttribute() => _reader.MoveToNextAttribute();
        public override bool Read() => _reader.Read();
        public override bool ReadAttributeValue() => _reader.ReadAttributeValue();
        public override void ResolveEntity() => _reader.ResolveEntity();
    }
}
