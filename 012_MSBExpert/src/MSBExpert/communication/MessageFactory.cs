/*
 * Builds a registry of message layouts from an XML string and answers questions about field
 * positions and ranges. load walks the XML once. Each message element starts a Message, each
 * variable element adds a Field to it, and the message is stored by name when it closes or when it
 * is self-closing. Field maps a type name to a byte size and a default value range, and Message
 * adds these sizes up to find where a field starts. The registry is a process-wide singleton that
 * keeps what earlier load calls added until dispose drops it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace MSBExpert.communication {
    public class MessageFactory {
        private static MessageFactory instance;
        private Dictionary<string, Message> messages = new Dictionary<string, Message>(200);

        private MessageFactory() {
        }

        public static MessageFactory getInstance() {
            if (instance == null) {
                instance = new MessageFactory();
            }
            return instance;
        }

        public static void dispose() {
            instance = null;
        }

        /// <summary>
        /// Other element names, text, comments and declarations are ignored. Loading a message name
        /// that is already stored throws from Dictionary.Add.
        /// </summary>
        public void load(string xml) {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml))) {
                // Variables that appear before the first message go into this message, which is
                // never registered.
                Message msg = new Message();
                Field field = null;
                while (reader.Read()) {
                    switch (reader.NodeType) {
                        case XmlNodeType.Element: //open elements
                            if (reader.Name == "message") {
                                msg = new Message();
                                msg.name = reader.GetAttribute("name");
                                string _version = reader.GetAttribute("version");
                                // version stays null when the attribute is missing or empty. A
                                // version adds two bytes to every field offset.
                                if (_version != null && _version != "")
                                    msg.version = Convert.ToInt32(_version);
                                // A self-closing message produces no end element, so it is stored
                                // here.
                                if (reader.IsEmptyElement) {
                                    messages.Add(msg.name, msg);
                                    msg = null;
                                }
                            }

                            // The field is added on its opening tag and field is then cleared, so
                            // the end-element branch never adds it a second time.
                            if (reader.Name == "variable") {
                                field = new Field();
                                field.name = reader.GetAttribute("name");
                                field.type = reader.GetAttribute("type");
                                string _min = reader.GetAttribute("min");
                                string _max = reader.GetAttribute("max");
                                // A missing min or max stays null, and getMinValue and getMaxValue
                                // then use the type's range.
                                if (_min != null && _min != "")
                                    field.minValue = Convert.ToInt64(_min);
                                if (_max != null && _max != "")
                                    field.maxValue = Convert.ToInt64(_max);
                                msg.fields.Add(field);
                                field = null;
                            }


                            break;
                        case XmlNodeType.Text: //text of the element
                            break;
                        case XmlNodeType.ProcessingInstruction: //Processing instruction
                            break;
                        case XmlNodeType.Comment: //a comment
                            break;
                        case XmlNodeType.EndElement: //close elements
                            if (reader.Name == "message") {
                                if (msg != null) {
                                    messages.Add(msg.name, msg);
                                }
                                msg = null;
                            }
                            if (reader.Name == "variable") {
                                if (field != null)
                                    msg.fields.Add(field);
                                field = null;
                            }
                            break;
                        case XmlNodeType.XmlDeclaration: //the xmldeclaration
                            break;
                    }
                }
                reader.Close();
            }
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException.
        /// </summary>
        public Message getMessage(string name) {
            return messages[name];
        }

        public class Message {
            public int? version;
            public string name;
            public List<Field> fields = new List<Field>();
            /// <summary>
            /// Returns the first field with a matching name, or null.
            /// </summary>
            public Field getField(string name) {
                Field return_field = null;
                foreach (Field f in fields) {
                    if (f.name == name) {
                        return_field = f;
                        break;
                    }
                }
                return return_field;
            }
            /// <summary>
            /// The offset starts at 2 for a versioned message and adds the sizes of all fields
            /// before the named one. With a version and fields uint8 a, int16 b and uint32 c, c
            /// starts at 2 + 1 + 2 = 5. A name that is not in the list gives the total length.
            /// </summary>
            public int getFieldOffset(string name) {
                int offset = 0;
                if (version != null)
                    offset += 2;
                foreach (Field f in fields) {
                    if (f.name == name)
                        break;
                    offset += f.getSize();
                }
                return offset;
            }

        }
        public class Field {
            public string name;
            public string type;
            public long? minValue;
            public long? maxValue;
            /// <summary>
            /// An explicit min takes precedence; otherwise the type's range applies. With neither,
            /// ret.Value throws InvalidOperationException.
            /// </summary>
            public long getMinValue() {
                long? ret = minValue;
                if (!ret.HasValue) {
                    if (type == "uint8")
                        ret = 0;
                    if (type == "int8")
                        ret = -128;
                    if (type == "uint16")
                        ret = 0;
                    if (type == "int16")
                        ret = -32768;
                    if (type == "uint32")
                        ret = 0;
                    if (type == "int32")
                        ret = -2147483648;
                }
                return ret.Value;
            }
            /// <summary>
            /// Same rule as getMinValue. The uint32 maximum 4294967295 needs a long.
            /// </summary>
            public long getMaxValue() {
                long? ret = maxValue;
                if (!ret.HasValue) {
                    if (type == "uint8")
                        ret = 255;
                    if (type == "int8")
                        ret = 127;
                    if (type == "uint16")
                        ret = 65535;
                    if (type == "int16")
                        ret = 32767;
                    if (type == "uint32")
                        ret = 4294967295;
                    if (type == "int32")
                        ret = 2147483647;
                }
                return ret.Value;
            }
            /// <summary>
            /// Unknown types have size 0, so they add nothing to offsets.
            /// </summary>
            public int getSize() {
                int ret = 0;
                if (type == "uint8")
                    ret = 1;
                if (type == "int8")
                    ret = 1;
                if (type == "uint16")
                    ret = 2;
                if (type == "int16")
                    ret = 2;
                if (type == "uint32")
                    ret = 4;
                if (type == "int32")
                    ret = 4;
                return ret;
            }
        }
    }
}
