/*
 * Writes a DeltaCommand to one XML element and reads it back. Each public property whose type
 * derives from FieldBase becomes an attribute named after that property. Both directions find the
 * fields with the same reflection helper, so attribute names always match property names. Values
 * are written with ToString(false) and restored through the field's Parse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public static class CommandSerialization
    {
        /// <summary>
        /// Pairs a property name with the field instance its getter returned.
        /// </summary>
        private class SerializableFieldInfo
        {
            public string Name { get; set; }
            public FieldBase Field { get; set; }
            public SerializableFieldInfo(string name, FieldBase field)
            {
                Name = name;
                Field = field;
            }
        }

        public static void SerializeToXml(this DeltaCommand command, string elementName, XmlWriter writer)
        {
            var fields = GetSerializableFieldObjects(command);
            writer.WriteStartElement(elementName);
            foreach (var field in fields)
            {
                writer.WriteAttributeString(field.Name, field.Field.ToString(false));
            }
            writer.WriteEndElement();
        }

        public static bool DeserializeFromXml(this DeltaCommand command, XmlReader reader)
        {
            // A reader that has not started yet reports NodeType None, so it is advanced once to
            // reach the first node.
            if (reader.NodeType == XmlNodeType.None)
                reader.Read();
            if (reader.NodeType == XmlNodeType.Element)
            {
                var fields = GetSerializableFieldObjects(command).ToDictionary(p => p.Name);
                // Attributes that match no field property are skipped, and fields with no
                // attribute keep their current values. The method returns true whenever the reader
                // is on an element, even if nothing matched.
                if (reader.MoveToFirstAttribute())
                {
                    do
                    {
                        if (fields.ContainsKey(reader.LocalName))
                        {
                            fields[reader.LocalName].Field.Parse(reader.Value);
                        }
                    }
                    while (reader.MoveToNextAttribute());
                }
                return true;
            }
            else
                return false;
        }

        private static List<SerializableFieldInfo> GetSerializableFieldObjects(DeltaCommand command)
        {
            List<SerializableFieldInfo> serializableProperties = new List<SerializableFieldInfo>();
            // Only properties typed as FieldBase or a subclass are collected, so the Fields
            // collection property itself is excluded.
            foreach (var property in command.GetType().GetProperties())
            {
                if (typeof(FieldBase).IsAssignableFrom(property.PropertyType))
                {
                    // GetValue calls the getter, which for commands such as Totaliser just returns
                    // an entry of Fields by its position.
                    serializableProperties.Add(new SerializableFieldInfo(property.Name, (FieldBase)property.GetValue(command, null)));
                }
            }
            return serializableProperties;
        }
    }
}
