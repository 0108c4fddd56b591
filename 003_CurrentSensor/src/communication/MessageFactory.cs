/*
 * Parses an XML description of device messages into Message objects, each an ordered list of typed
 * Field entries, and keeps them in one shared registry keyed by message name. load walks the XML
 * with a forward-only reader, opening a Message at each message element and appending a Field at
 * each variable element; getMessage then returns an entry by name. Field sizes and value ranges
 * come from the field's type string, and Message.getFieldOffset adds these sizes up to find where
 * a field sits in a message buffer. The registry lives as long as the singleton, so dispose
 * empties it only for the next getInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace CurrentSensor.communication
{
    /// <summary>
    /// helper class for parsing xml file for communication with device
    /// </summary>
    public class MessageFactory
    {
        /// <summary>
        /// Dropped by dispose, after which the next getInstance starts again with an empty
        /// registry.
        /// </summary>
        private static MessageFactory instance = null;

        /// <summary>
        /// Registry keyed by message name; 200 is only the initial capacity, not a limit. Entries
        /// stay until the instance is dropped, so loading the same XML twice into one instance
        /// throws at the first repeated name.
        /// </summary>
        private Dictionary<String, Message> messages = new Dictionary<string, Message>(200);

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
        /// Adds each message in the given XML text to the registry. Dictionary.Add throws
        /// ArgumentException for a name already present, and Convert throws FormatException for a
        /// non-numeric version, min or max, so a bad document can stop load part way with earlier
        /// messages already registered.
        /// </summary>
        public void load(string xml)
        {
            StringReader sr = new StringReader(xml);
            using (XmlReader reader = XmlReader.Create(sr))
            {
                // Starts with a placeholder message so that variable elements before any message
                // element have somewhere to go; that placeholder is never registered.
                Message m = new Message();
                Field current = null;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == "message")
                            {
                                /* new message found */
                                m = new Message();
                                m.name = reader.GetAttribute("name");
                                string v = reader.GetAttribute("version");
                                if(v != null && v != ""){
                                
                                    m.version = Convert.ToInt32(v);
                                }
                                // A self-closing message has no end element, so it is registered
                                // here; setting m to null keeps the EndElement branch from adding
                                // it a second time.
                                if (reader.IsEmptyElement)
                                {
                                    messages.Add(m.name, m);
                                    m = null;
                                }
                            }
                            if (reader.Name == "variable")
                            {                                
                                current = new Field();
                                current.name = reader.GetAttribute("name");
                                current.type = reader.GetAttribute("type");
                                string minAttribute = reader.GetAttribute("min");
                                string maxAttribute = reader.GetAttribute("max");
                                if(minAttribute != null && minAttribute != ""){
                                
                                    current.minValue = Convert.ToInt64(minAttribute);
                                }
                                if(maxAttribute != null && maxAttribute != ""){
                                    current.maxValue = Convert.ToInt64(maxAttribute);

                                }
                                // The field is added as soon as its start element is read and
                                // current is reset, so the variable EndElement branch finds
                                // current null and adds nothing; a variable therefore counts once
                                // whether or not it is self-closing.
                                m.fields.Add(current);
                                current = null;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "message")
                            {
                                /* end of messagenode found */
                                if (m != null)
                                {
                                    // Registers the message whose variables were collected since
                                    // its start element.
                                    messages.Add(m.name, m);
                                }
                                m = null;
                            }
                            if (reader.Name == "variable")
                            {
                                /* end of variable node found */
                                if (current != null)
                                {                                
                                    m.fields.Add(current);
                                }
                                current = null;
                            }
                            break;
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
        /// Throws KeyNotFoundException when no message with that name was loaded.
        /// </summary>
        public Message getMessage(string name)
        {
            return this.messages[name];

        }

        /// <summary>
        /// Message from xml file
        /// </summary>
        public class Message
        {
            public string name;
            public int? version = null;
            public List<Field> fields = new List<Field>();

            /// <summary>
            /// Linear search returning the first field with a matching name, or null when none
            /// matches.
            /// </summary>
            public Field getField(string name)
            {
                Field result = null;
                foreach (Field f in this.fields)
                {
                    if (f.name == name){
                        result = f;
                        break;
                    }
                }
                return result;
            }

            /// <summary>
            /// Returns the byte position of the named field by summing the sizes of all fields
            /// listed before it. For a versioned message with fields uint8, int16, uint32, the
            /// uint32 field sits at 2 + 1 + 2 = 5. If the name is not found the loop runs through,
            /// giving the total size of all fields, plus 2 when versioned.
            /// </summary>
            public int getFieldOffset(string name)
            {
                int result = 0;

                /* starting at offset 2 for versioned messages because of packet type id and size in the beginning of the message */
                if (version != null) {
                    result += 2;
                }

                foreach (Field f in this.fields)
                {
                    if (f.name == name)
                    {
                        break;
                    }
                    else
                    {
                        result += f.getSize();
                    }
                }
                return result;
            }

        }

        /// <summary>
        /// field from an xml file
        /// </summary>
        public class Field
        {
            public string name;
            public string type;
            public Int64? minValue = null;
            public Int64? maxValue = null;
            /// <summary>
            /// Returns the XML min attribute when given, otherwise the smallest value of the
            /// field's integer type; with neither, r.Value throws InvalidOperationException.
            /// </summary>
            public Int64 getMinValue()
            {

                Int64? r = this.minValue;
                if (r == null)
                {
                    if (type == "uint8") { r = 0; };
                    if (type == "int8") { r = -128; };
                    if (type == "uint16") { r = 0; };
                    if (type == "int16") { r = -32768; };
                    if (type == "uint32") { r = 0; };
                    if (type == "int32") { r = -2147483648; };
                }
                return r.Value;

            }
               /// <summary>
               /// Same scheme as getMinValue: the XML max attribute, else the largest value of the
               /// type, else an InvalidOperationException from r.Value.
               /// </summary>
               public Int64 getMaxValue()
            {
                Int64? r = this.maxValue;

                if (r == null)
                {
                    if (type == "uint8") { r = 255; };
                    if (type == "int8") { r = 127; };
                    if (type == "uint16") { r = 65535; };
                    if (type == "int16") { r = 32767; };
                    if (type == "uint32") { r = 4294967295; };
                    if (type == "int32") { r = 2147483647; };
                }
                return r.Value;
            }               




               /// <summary>
               /// Byte width of the field's type: 1, 2 or 4; any other type string gives 0, which
               /// getFieldOffset then adds as nothing.
               /// </summary>
               public int getSize()
               {
                   int r = 0;

                   if (type == "uint8") { r = 1; };
                   if (type == "int8") { r = 1; };
                   if (type == "uint16") { r = 2; };
                  if (type == "int16") {  r = 2; };
                  if (type == "uint32") {  r = 4; };
                  if (type == "int32") { r = 4; };

                   return r;
               }
           
        }
    }
}
