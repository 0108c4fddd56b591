/*
 * Parses an XML description of message layouts into named Message objects, each holding an ordered
 * list of typed fields, and keeps them in one shared registry. load walks the XML with a
 * forward-only XmlReader: a message element starts a new Message, each variable element inside it
 * appends a Field, and the closing message tag registers the Message under its name. Field derives
 * byte sizes and default ranges from the type names uint8 through int32, and Message adds up those
 * sizes to find where a field lies in a buffer or to write a hex dump of one.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Speedsensor.communication
{
    public class MessageFactory
    {
        private static MessageFactory instance;

        /// <summary>
        /// Keyed by message name; 200 is only the starting capacity.
        /// </summary>
        private Dictionary<string, Message> messages = new Dictionary<string, Message>(200);

        private MessageFactory() { }

        public static MessageFactory getInstance()
        {
            if (instance == null)
            {
                instance = new MessageFactory();
            }
            return instance;
        }

        /// <summary>
        /// Drops the shared instance, so the next getInstance starts with an empty registry and the
        /// messages must be loaded again.
        /// </summary>
        public static void dispose()
        {
            instance = null;
        }

        /// <summary>
        /// Can be called more than once to add messages, but a name that is already registered
        /// makes Dictionary.Add throw ArgumentException. Variable elements must sit inside a
        /// message element.
        /// </summary>
        public void load(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {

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
                                String version = reader.GetAttribute("version");
                                if (version != null && version != "")
                                {
                                    // A version attribute that is not numeric makes
                                    // Convert.ToInt32 throw FormatException.
                                    message.version = Convert.ToInt32(version);
                                }
                                // A self-closing message produces no EndElement, so it is
                                // registered here with no fields.
                                if (reader.IsEmptyElement)
                                {
                                    messages.Add(message.name, message);
                                    message = null;
                                }
                            }
                            if (reader.Name == "variable")
                            {
                                field = new Field();
                                field.name = reader.GetAttribute("name");                                
                                field.type = reader.GetAttribute("type");
                                String min = reader.GetAttribute("min");
                                String max = reader.GetAttribute("max");
                                if (min != null && min != "") {
                                    field.minValue = Convert.ToInt64(min);
                                }
                                if (max != null && max != "")
                                {
                                    field.maxValue = Convert.ToInt64(max);
                                }

                                // The field is added on its start tag and field is reset to null,
                                // so the EndElement branch finds null and does not add it twice.
                                // This also covers self-closing variable tags, which have no end
                                // tag.
                                message.fields.Add(field);
                                field = null;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "message") {
                                if (message != null){  
                                    messages.Add(message.name, message);
                                }
                                message = null;
                            }

                            if (reader.Name == "variable") {
                                if (field != null) {
                                    message.fields.Add(field);        
                                }
                                field = null;                                
                            }
                            break;
                        // Other node types carry nothing the layout needs; attribute values are
                        // read through GetAttribute on the element instead.
                        case XmlNodeType.Attribute:
                            break;
                        case XmlNodeType.Text:
                            break;
                        case XmlNodeType.ProcessingInstruction:
                            break;
                        case XmlNodeType.Comment:
                            break;
                        case XmlNodeType.EndEntity:
                            break;
                        case XmlNodeType.XmlDeclaration:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that load has not registered.
        /// </summary>
        public Message getMessage(string name)
        {        
            return messages[name];
        }

        public class Message
        {
            public String name;
            
            /// <summary>
            /// Nullable because a non versioned message has no version value
            /// </summary>
            public int? version = null;
            public List<Field> fields = new List<Field>();

            /// <summary>
            /// Stores nothing in the message. It decodes each field in order starting at offset 0
            /// and writes name, type, offset, size, raw bytes and value to dump.txt in the temp
            /// folder, replacing any earlier dump. The buffer must hold at least the sum of all
            /// field sizes, or indexing throws.
            /// </summary>
            public void fromBuffer(byte[] buffer)
            {
                List<String> dumpfile = new List<string>();
                int runningOffset = 0;
                foreach(var item in fields) {

                    dumpfile.Add("Field: " + item.name);
                    dumpfile.Add("   Type: " + item.type);
                    dumpfile.Add("   Offset: " + runningOffset);
                    dumpfile.Add("   Size: " + item.getSize());
                    String dump = "   Dump: ";
                    for (int i = 0; i < item.getSize(); i++)
                    {
                        dump += "0x" + buffer[runningOffset + i].ToString("X2") + ",";
                    }
                    dumpfile.Add(dump.TrimEnd(','));
                    String type = item.type;
                    long bufferValue = 0;
                    // An unknown type name leaves the value at 0, and its size of 0 does not move
                    // the offset.
                    if (type == "uint8") {
                        bufferValue = NumberConvert.getUInt8(buffer, runningOffset);
                    }
                    if (type == "int8") {
                        bufferValue = NumberConvert.getInt8(buffer, runningOffset);
                    }
                    if (type == "uint16") {
                        bufferValue = NumberConvert.getUInt16(buffer, runningOffset);
                    }
                    if (type == "int16") {
                        bufferValue = NumberConvert.getInt16(buffer, runningOffset);
                    }
                    if (type == "uint32") {
                        bufferValue = NumberConvert.getUInt32(buffer, runningOffset);
                    }
                    if (type == "int32") {
                        bufferValue = NumberConvert.getInt32(buffer, runningOffset);
                    }

                    // The hex width is two digits per byte, for example X4 for a uint16.
                    dumpfile.Add("   Value: 0x" + bufferValue.ToString("X" + (item.getSize() * 2)));

                    runningOffset += item.getSize();
                }
                File.WriteAllLines(Path.Combine(Path.GetTempPath(), "dump.txt"), dumpfile);
            }

            /// <summary>
            /// Returns the first field with that name, or null if none matches.
            /// </summary>
            public Field getField(string name)
            {
                Field field = null;
                foreach(var item in this.fields){
                    if (item.name == name)
                    {
                        field = item;
                        break;
                    }
                }

                return field;
            }

            /// <summary>
            /// Versioned messages reserve two leading bytes. With a version set and fields a:uint8,
            /// b:uint16, c:int32, the offset of c is 2 + 1 + 2 = 5. An unknown name returns the
            /// total size, which points just past the last field.
            /// </summary>
            public int getFieldOffset(string name)
            {
                int size = 0;
                if (this.version != null)
                {
                    size += 2;
                }
                foreach (var attr in fields)
                {
                    if (attr.name == name)
                    {
                        break;
                    }
                    size += attr.getSize();
                }
                return size;
            }
        }

        public class Field
        {
            public String name;
            public String type;
            public Nullable<long> minValue = null;
            public Nullable<long> maxValue = null;

            /// <summary>
            /// Falls back to the type's range when the XML gave no min. With neither a min nor a
            /// known type, min.Value throws InvalidOperationException.
            /// </summary>
            public long getMinValue()
            {
                Nullable<long> min = minValue;
                if (min == null)
                {
                    if (type == "uint8") { min = 0; }
                    if (type == "int8") { min = -128; }
                    if (type == "uint16") { min = 0; }
                    if (type == "int16") { min = -32768; }
                    if (type == "uint32") { min = 0; }
                    if (type == "int32") { min = -2147483648; }
                }
                return min.Value;
            }

            /// <summary>
            /// Mirrors getMinValue, using the upper bound of the type, and throws the same way for
            /// an unknown type with no max.
            /// </summary>
            public long getMaxValue()
            {
                Nullable<long> max = maxValue;
                if (max == null)
                {                    
                    if (type == "uint8") { max = 255; }
                    if (type == "int8") { max = 127; }
                    if (type == "uint16") { max = 65535; }
                    if (type == "int16") { max = 32767; }
                    if (type == "uint32") { max = 4294967295; }
                    if (type == "int32") { max = 2147483647; }
                }
                return max.Value;
            }

            /// <summary>
            /// Size in bytes from the type name; unknown types give 0.
            /// </summary>
            public int getSize()
            {
                int size = 0;
                if (type == "uint8") { size = 1; }
                if (type == "int8") { size = 1; }
                if (type == "uint16") { size = 2; }
                if (type == "int16") { size = 2; }
                if (type == "uint32") { size = 4; }
                if (type == "int32") { size = 4; }
                return size;
            }
        }
    } 
}
