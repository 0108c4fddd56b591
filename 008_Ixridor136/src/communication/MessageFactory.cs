/*
 * Loads message layouts from XML into a name-keyed table held by one shared instance, and answers
 * layout questions about them. Each Message lists typed Fields in wire order, and a field's byte
 * offset is the sum of the sizes before it, plus two when the layout has a version. Each Field
 * derives its byte size and value limits from its type string, unless the XML gave explicit min or
 * max. getInstance creates the instance lazily, and dispose drops it so the next getInstance
 * starts with an empty table. load must run before getMessage.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Ixridor_1_3_6.communication
{
    public class MessageFactory
    {
        public class Field
        {
            public string name;
            public string type;
            /// <summary>
            /// Null means the limit comes from the type's natural range.
            /// </summary>
            public long? minValue;
            public long? maxValue;
            /// <summary>
            /// An explicit min wins. If there is none and the type is not one of the six listed,
            /// minValue stays null and .Value throws InvalidOperationException.
            /// </summary>
            public long getMinValue()
            {
                long? minValue = this.minValue;
                if (!minValue.HasValue)
                {
                    if (this.type == "uint8")
                        minValue = 0;
                    if (this.type == "int8")
                        minValue = -128;
                    if (this.type == "uint16")
                        minValue = 0;
                    if (this.type == "int16")
                        minValue = -32768;
                    if (this.type == "uint32")
                        minValue = 0;
                    if (this.type == "int32")
                        minValue = -2147483648;
                }
                return minValue.Value;
            }
            /// <summary>
            /// Returns long so the uint32 maximum 4294967295 fits; an unknown type with no explicit
            /// max throws as in getMinValue.
            /// </summary>
            public long getMaxValue()
            {
                long? maxValue = this.maxValue;
                if (!maxValue.HasValue)
                {
                    if (this.type == "uint8")
                        maxValue = 255;
                    if (this.type == "int8")
                        maxValue = 127;
                    if (this.type == "uint16")
                        maxValue = 65535;
                    if (this.type == "int16")
                        maxValue = 32767;
                    if (this.type == "uint32")
                        maxValue = 4294967295;
                    if (this.type == "int32")
                        maxValue = 2147483647;
                }
                return maxValue.Value;
            }
            /// <summary>
            /// An unrecognised type sizes to 0, so it adds nothing to offsets.
            /// </summary>
            public int getSize()
            {
                int size = 0;
                if (this.type == "uint8")
                    size = 1;
                if (this.type == "int8")
                    size = 1;
                if (this.type == "uint16")
                    size = 2;
                if (this.type == "int16")
                    size = 2;
                if (this.type == "uint32")
                    size = 4;
                if (this.type == "int32")
                    size = 4;
                return size;
            }
        }

        public class Message
        {
            public int? version;
            public string name;
            public List<Field> fields = new List<Field>();

            /// <summary>
            /// Linear search returning the first match, or null when no field has that name.
            /// </summary>
            public Field getField(string name)
            {
                Field field = null;
                foreach (Field f in this.fields)
                {
                    if (f.name == name)
                    {
                        field = f;
                        break;
                    }
                }
                return field;
            }

            /// <summary>
            /// Example: with a version, the fields uint8 a, uint16 b and int32 c put c at 2+1+2 =
            /// 5. An unknown name never breaks the loop, so it yields the prefix plus the full
            /// field length.
            /// </summary>
            public int getFieldOffset(string name)
            {
                int offset = 0;
                if (version.HasValue)
                    offset += 2;
                foreach (Field field in this.fields)
                {
                    if (field.name == name)
                        break;
                    offset += field.getSize();
                }
                return offset;
            }
        }
        
        private static MessageFactory instance = null;
        
        /// <summary>
        /// Add throws ArgumentException on a duplicate name, so each message name may be loaded
        /// only once, even across several load calls.
        /// </summary>
        private Dictionary<string, Message> messages = new Dictionary<string, Message>(200);

        private MessageFactory()
        { 
        }

        public static MessageFactory getInstance()
        {
            if (instance == null)
            {
                instance = new MessageFactory();
            }
            return instance;
        }

        public static void dispose()
        {
            instance = null;
        }

        /// <summary>
        /// Streaming parse: a "message" element opens a new layout and its end tag (or its start tag
        /// when self-closing) registers it.
        /// Each "variable" element is added to the current message as soon as its start tag is
        /// read.
        /// </summary>
        public void load(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                // Placeholder, so variables that come before the first message element have a
                // target; it is never registered by name.
                Message message = new Message();
                Field field = null;

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == "message")
                            {
                                message = new Message();
                                message.name = reader.GetAttribute("name");
                                string version = reader.GetAttribute("version");
                                // A missing or empty version leaves version null, so
                                // getFieldOffset adds no two-byte prefix; non-numeric text makes
                                // Convert.ToInt32 throw FormatException.
                                if (version != null && version != "")
                                    message.version = Convert.ToInt32(version);
                                // A self-closing message produces no EndElement, so it is
                                // registered here, with no fields.
                                if (reader.IsEmptyElement)
                                {
                                    this.messages.Add(message.name, message);
                                    message = null;
                                }
                            }
                            if (reader.Name == "variable")
                            {
                                field = new Field();
                                field.name = reader.GetAttribute("name");
                                field.type = reader.GetAttribute("type");
                                string minValue = reader.GetAttribute("min");
                                string maxValue = reader.GetAttribute("max");
                                // Limits are parsed as int64, so a uint32 bound above 2147483647
                                // fits.
                                if (minValue != null && minValue != "")
                                    field.minValue = Convert.ToInt64(minValue);
                                if (maxValue != null && maxValue != "")
                                    field.maxValue = Convert.ToInt64(maxValue);
                                // The field is stored at its start tag and then cleared, so the
                                // EndElement branch for variable sees null and does not add it a
                                // second time.
                                message.fields.Add(field);
                                field = null;
                            }
                            break;
                        case XmlNodeType.Text:
                            break;
                        case XmlNodeType.EndElement:
                            // The message is registered only when its end tag arrives, after all
                            // its variables have been appended.
                            if (reader.Name == "message")
                            {
                                if (message != null)
                                    this.messages.Add(message.name, message);
                                message = null;
                            }
                            if (reader.Name == "variable")
                            {
                                if (field != null)
                                    message.fields.Add(field);
                                field = null;
                            }
                            break;
                        case XmlNodeType.XmlDeclaration:
                        case XmlNodeType.ProcessingInstruction:
                        case XmlNodeType.Comment:
                            break;
                        default: break;
                    }
                }
            }
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a name that was not loaded.
        /// </summary>
        public Message getMessage(string name)
        {
            return messages[name];
        }
    }
}
