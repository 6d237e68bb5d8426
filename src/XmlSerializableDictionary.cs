/*
 * Dictionary that XmlSerializer can write and read. Each entry becomes an item element holding a
 * key element and a value element, and each of these wraps the key or value as serialized by an
 * XmlSerializer for its own type. WriteXml writes entries inside the element its caller opened,
 * and ReadXml consumes that element, its items and its end tag.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.Schema;

[XmlRootAttribute("Dictionary")]
public class XmlSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
{
    public XmlSerializableDictionary()
    {
    }
    //Implementing the XML serialization functions is pretty straightforward. You need to iterate over the dictionary keys and serialize the key/value pairs.

    #region IXmlSerializable Members
    public System.Xml.Schema.XmlSchema GetSchema()
    {
        // No schema is supplied.
        return null;
    }

    public void ReadXml(System.Xml.XmlReader reader)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        // Checked before Read, since Read moves past the start element; an empty wrapper adds
        // nothing and consumes no end tag.
        bool wasEmpty = reader.IsEmptyElement;
        reader.Read();

        if (wasEmpty)
            return;

        // Reads items until the wrapper's end tag; entries are added to the existing contents, and
        // a key that is already present makes Add throw.
        while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
        {
            reader.ReadStartElement("item");

            reader.ReadStartElement("key");
            TKey key = (TKey)keySerializer.Deserialize(reader);
            reader.ReadEndElement();

            reader.ReadStartElement("value");
            TValue value = (TValue)valueSerializer.Deserialize(reader);
            reader.ReadEndElement();

            this.Add(key, value);

            reader.ReadEndElement();
            // Skips whitespace, so the loop test sees either the next item or the end tag.
            reader.MoveToContent();
        }
        reader.ReadEndElement();
    }

    public void WriteXml(System.Xml.XmlWriter writer)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        // Entries are written in enumeration order; for a string-to-int entry a to 1, this gives
        // an item element whose key wraps a string element a and whose value wraps an int element
        // 1.
        foreach (TKey key in Keys)
        {
            writer.WriteStartElement("item");

            writer.WriteStartElement("key");
            keySerializer.Serialize(writer, key);
            writer.WriteEndElement();

            writer.WriteStartElement("value");
            TValue value = this[key];
            valueSerializer.Serialize(writer, value);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }
    #endregion
}
