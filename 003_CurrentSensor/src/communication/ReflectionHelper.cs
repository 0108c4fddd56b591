/*
 * Reads, writes and flattens integer fields of an object graph addressed by dotted paths such as
 * "a.b.2.c". setAttribute and getAttribute resolve the path through getField, which steps through
 * public fields by name and array elements by position, and they handle only Int32 and Int64
 * fields. analyse walks the graph the other way and emits each integer leaf under a key of the
 * same form, so with an empty prefix its keys can be passed back to the other two.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace CurrentSensor.communication
{
    public class ReflectionHelper
    {
        private class ReflectionField
        {
            public FieldInfo field;
            public object instance;
        }


        /// <summary>
        /// Returns true only for a resolved Int32 or Int64 field; other field types give false, and
        /// any exception, such as one from a non-numeric array index in the path, is caught and
        /// reported as false.
        /// </summary>
        public static bool setAttribute(string attribute, long value, object config)
        {
            bool retVal = false;
            try
            {
                ReflectionField rField = getField(attribute, config);

                if (rField != null && rField.field != null)
                {
                    // An Int32 field gets the long narrowed first, because FieldInfo.SetValue
                    // won't convert a boxed long to int.
                    if (rField.field.FieldType.Name == "Int32")
                    {
                        int tmpVal = (int)value;
                        rField.field.SetValue(rField.instance, tmpVal);
                        retVal = true;
                    }
                    else if (rField.field.FieldType.Name == "Int64")
                    {
                        rField.field.SetValue(rField.instance, value);
                        retVal = true;
                    }
                }
            }
            catch
            {
                retVal = false;
            }

            return retVal;
        }


        /// <summary>
        /// Null when the path doesn't resolve or the field is not Int32 or Int64; unlike
        /// setAttribute, exceptions from getField are not caught here.
        /// </summary>
        public static Int64? getAttribute(string attribute, object config)
        {
            Int64? retVal = null;
            ReflectionField rField = getField(attribute, config);
            
            if( rField != null && rField.field != null)
            {
                object val = rField.field.GetValue(rField.instance);
                
                if( val is Int32 )
                {
                    retVal = (Int32)val;
                }
                else if( val is Int64 )
                {
                    retVal = (Int64)val;
                }
            }

            return retVal;
        }


        /// <summary>
        /// Example: "ch.1.limit" reads field ch; since its type is an array, segment 1 moves to the
        /// element at position 1 and adopts that element's runtime type; the last segment limit is
        /// then looked up on that element. An unknown field name partway through sets type and obj
        /// to null, and the result is null.
        /// </summary>
        private static ReflectionField getField(string attribute, object config)
        {
            ReflectionField retVal = null;

            Type type = config.GetType();
            object obj = config;
            FieldInfo field = null;

            while (attribute.Contains('.') && type != null && obj != null)
            {
                string subAttribute = attribute.Substring(0, attribute.IndexOf("."));
                attribute = attribute.Substring(subAttribute.Length + 1);

                if (type.IsArray != true)
                {
                    field = type.GetField(subAttribute);
                    if (field != null)
                    {
                        type = field.FieldType;
                        obj = field.GetValue(obj);
                    }
                    else
                    {
                        type = null;
                        obj = null;
                    }
                }
                else
                {
                    int index = Convert.ToInt32(subAttribute);
                    IEnumerable enumerable = obj as IEnumerable;
                    if (enumerable != null)
                    {
                        int count = 0;
                        foreach (object o in enumerable)
                        {
                            if (count == index)
                            {
                                type = o.GetType();
                                obj = o;
                                break;
                            }
                            ++count;
                        }
                    }
                }
            }

            // An unknown final name still yields a ReflectionField with a null field, which both
            // callers check; an empty final segment yields null.
            if (attribute != "" && type != null && obj != null)
            {
                retVal = new ReflectionField();
                retVal.field = type.GetField(attribute);
                retVal.instance = obj;
            }

            return retVal;
        }


        /// <summary>
        /// Example: prefix "" with field gain = 5 and array ch whose element 0 has offset = -3
        /// gives {"gain": 5, "ch.0.offset": -3}. The merges use ToDictionary, which throws if two
        /// paths collide.
        /// </summary>
        public static Dictionary<string, long> analyse(string prefix, object ana)
        {
            Dictionary<string, long> result = new Dictionary<string, long>();
            Type type = ana.GetType();
            FieldInfo[] fProps = type.GetFields();

            foreach (FieldInfo prop in fProps)
            {
                Type propType = prop.FieldType;
                if (propType.IsArray)
                {
                    Array array = (Array)prop.GetValue(ana);
                    unchecked
                    {
                        for (int i = 0; i < array.Length; i++)
                        {
                            object element = array.GetValue(i);
                            result = result.Concat(analyse(prefix + "." + prop.Name + "." + i, element)).ToDictionary(k => k.Key, v => v.Value);
                        }
                    }
                }
                else if (propType.IsClass)
                {
                    // Strings are classes too, but they are skipped, as are null class fields.
                    object value = prop.GetValue(ana);
                    if (propType != typeof(string) && value != null)
                        result = result.Concat(analyse(prefix + "." + prop.Name, value)).ToDictionary(k => k.Key, v => v.Value);
                }
                else if( prop.IsStatic != true )
                {
                    string tmpPrefix = prefix + "." + prop.Name;
                    // Only leaf keys are trimmed, which strips the leading dot that an empty
                    // prefix puts at the start of every path.
                    tmpPrefix = tmpPrefix.Trim('.');
                    // Non-numeric values such as bool or enum text are skipped.
                    long tmpVal;
                    // Any value type whose text parses as a long counts, so short or byte fields
                    // appear here even though setAttribute accepts only Int32 and Int64.
                    if (long.TryParse(prop.GetValue(ana).ToString(), out tmpVal))
                        result.Add( tmpPrefix, tmpVal );
                }
            }
            return result;
        }
    }
}
