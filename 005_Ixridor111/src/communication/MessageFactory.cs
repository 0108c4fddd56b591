/*
 * Reads XML definitions of messages and their typed fields into a name-keyed dictionary held by
 * one shared factory. load walks the XML nodes, opening a message at each message element and
 * attaching each variable element to the current message. getMessage then looks definitions up by
 * name. Field supplies value limits, taking each bound from the XML or else from the integer range
 * of its type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Ixridor_1_1_1.communication
{
    /// <summary>
    /// message factory
    /// </summary>
    public class MessageFactory
    {
        // is one istance of the factory
        private static MessageFactory instance;

        /// <summary>
        /// private constructor
        /// </summary>
        private MessageFactory()
        {
        }
        /// <summary>
        /// return instance
        /// </summary>
        /// <returns></returns>
        public static MessageFactory getInstance()
        {
            if (instance == null)
            {
                instance = new MessageFactory();
            }
            return instance;
        }
        /// <summary>
        /// dispose free resources
        /// </summary>
        public static void dispose()
        {
            // Drops the factory along with its definitions, so the next getInstance returns an
            // empty one that needs load again.
            instance = null;
        }

        /// <summary>
        /// Filled only by load. Repeated load calls add to it, and a name that is already present
        /// makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, Message> messages = new Dictionary<string, Message>(200);

        /// <summary>
        /// load messages configuration
        /// </summary>
        /// <param name="xml"></param>
        public void load(String xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                // Variables read before any message element attach to this placeholder, which is
                // never added to the dictionary.
                Message message = new Message();
                Field variable = null;

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element.
                            if (reader.Name == "message")
                            {
                                message = new Message();
                                message.name = reader.GetAttribute("name");
                                // A self-closing message has no end element, so it is stored at
                                // once.
                                if (reader.IsEmptyElement)
                                {
                                    messages.Add(message.name, message);
                                    message = null;
                                }
                            }
                            if (reader.Name == "variable")
                            {
                                variable = new Field();
                                variable.name = reader.GetAttribute("name");
                                variable.type = reader.GetAttribute("type");

                                // Bounds are optional: a missing or empty attribute leaves the
                                // bound null so the type's range applies, and non-numeric text
                                // makes Convert.ToInt64 throw FormatException.
                                String minValue = reader.GetAttribute("min");
                                String maxValue = reader.GetAttribute("max");
                                if ((minValue != null) && (minValue != ""))
                                {
                                    variable.minValue = Convert.ToInt64(minValue);
                                }
                                if ((maxValue != null) && (maxValue != ""))
                                {
                                    variable.maxValue = Convert.ToInt64(maxValue);
                                }

                                // The variable is attached at its start element and then cleared,
                                // so the end element of a non-empty variable does not add it a
                                // second time.
                                message.fields.Add(variable);
                                variable = null;
                            }
                            break;
                        case XmlNodeType.Text:
                            break;
                        case XmlNodeType.EndElement: // The node is the end of an element.
                            // A finished message is stored under its name attribute, and message
                            // then stays null until the next message element.
                            if (reader.Name == "message")
                            {
                                if (message != null)
                                {
                                    messages.Add(message.name, message);
                                }
                                message = null;
                            }
                            if (reader.Name == "variable")
                            {
                                if (variable != null)
                                {
                                    message.fields.Add(variable);
                                }
                                variable = null;
                            }
                            break;
                    }
                }
            }
        }

        public Message getMessage(string name)
        {
            // Throws KeyNotFoundException for a name that load never read.
            return messages[name];
        }

        /// <summary>
        /// Inside this factory the name Message means this definition class, not the frame class of
        /// the same name in the enclosing namespace.
        /// </summary>
        public class Message
        {
            public String name;

            /// <summary>
            /// Linear search that returns the first field with the given name, or null if none
            /// matches.
            /// </summary>
            public Field getField(String name)
            {
                Field result = null;

                foreach (Field field in fields)
                {
                    if (field.name == name)
                    {
                        result = field;
                        break;
                    }
                }
                return result;
            }

            public List<Field> fields = new List<Field>();
        }

        public class Field
        {
            public String name;
            public String type;
            public long? minValue;
            public long? maxValue;

            /// <summary>
            /// An explicit min takes precedence; otherwise the type's range applies, so int16 gives
            /// -32768 and uint32 gives 0. A type outside the six listed with no min makes .Value
            /// throw InvalidOperationException.
            /// </summary>
            public long getMinValue()
            {
                long? defaulttempValue = minValue;
                if (!defaulttempValue.HasValue)
                {
                    if (type == "uint8")
                        defaulttempValue = 0;
                    if (type == "int8")
                        defaulttempValue = -128;
                    if (type == "uint16")
                        defaulttempValue = 0;
                    if (type == "int16")
                        defaulttempValue = -32768;
                    if (type == "uint32")
                        defaulttempValue = 0;
                    if (type == "int32")
                        defaulttempValue = (-2147483647) - 1;
                }
                return defaulttempValue.Value;
            }
            /// <summary>
            /// Mirrors getMinValue for the upper bound: int8 gives 127, uint16 gives 65535 and
            /// uint32 gives 4294967295.
            /// </summary>
            public long getMaxValue()
            {
                long? defaulttempValue = maxValue;
                if (!defaulttempValue.HasValue)
                {
                    if (type == "uint8")
                        defaulttempValue = 255;
                    if (type == "int8")
                        defaulttempValue = 127;
                    if (type == "uint16")
                        defaulttempValue = 65535;
                    if (type == "int16")
                        defaulttempValue = 32767;
                    if (type == "uint32")
                        defaulttempValue = 4294967295;
                    if (type == "int32")
                        defaulttempValue = 2147483647;
                }
                return defaulttempValue.Value;
            }
        }

    }
}
