/*
 * Reads, writes and flattens integer fields of a configuration object graph through reflection,
 * using dotted path strings. getField walks a path such as "outer.2.value" one segment at a time.
 * It steps into public fields by name and into array elements by numeric index, then returns the
 * last field together with the object that owns it. setAttribute and getAttribute build on
 * getField to write or read int and long fields as long values. analyse works the other way,
 * recursing through fields and arrays to map each dotted path to its current value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ixridor_1_1_1.util
{
    public class ReflectionHelper
    {
        /// <summary>
        /// Pairs a resolved FieldInfo with the object it must be read from or written to, since the
        /// field alone cannot be accessed without its owner.
        /// </summary>
        public class ReflectionField
        {
            public FieldInfo field;
            public object instance;
        }

        /// <summary>
        /// Returns true only when the path resolves to a field of type Int32 or Int64; other field
        /// types are left unchanged and give false. Any exception from resolving or setting, such
        /// as a non-numeric array segment, is caught and also reported as false.
        /// </summary>
        public static bool setAttribute(string attribute, long value, object config)
        {
            bool result = false;
            try
            {
                ReflectionField reflectionField = getField(attribute, config);
                if (reflectionField != null)
                {
                    if (reflectionField.field != null)
                    {
                        if (reflectionField.field.FieldType.Name == "Int32")
                        {
                            // For an Int32 field the long is narrowed with a plain cast, so values
                            // outside int range do not arrive unchanged; the type test compares
                            // the CLR type name, which matches System.Int32.
                            int temp = (int)value;
                            reflectionField.field.SetValue(reflectionField.instance, temp);
                            result = true;
                        }
                        else if (reflectionField.field.FieldType.Name == "Int64")
                        {
                            reflectionField.field.SetValue(reflectionField.instance, value);
                            result = true;
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Widens int values to long. Null means the path did not resolve, named no field, or the
        /// field holds something other than int or long; unlike setAttribute, exceptions from
        /// getField are not caught here.
        /// </summary>
        public static long? getAttribute(string attribute, object config)
        {
            long? result;
            result = null;
            ReflectionField reflectionField = getField(attribute, config);
            if (reflectionField != null)
            {
                if (reflectionField.field != null)
                {
                    object temp = reflectionField.field.GetValue(reflectionField.instance);
                    if (temp is int)
                    {
                        result = (long)(int)temp;
                    }
                    else if (temp is long)
                    {
                        result = (long)temp;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Each segment before the last dot moves type and instance one level deeper, and the text
        /// after the last dot is looked up on the final type. For "outer.2.value", field outer is
        /// read, element 2 of its array is taken, and the pair is that element with its field
        /// value. Returns null when an intermediate field is missing or null, or when the final
        /// name is empty; only the field inside the result is null when just the last name is
        /// unknown.
        /// </summary>
        public static ReflectionField getField(string attribute, object config)
        {
            ReflectionField result = null;
            Type type = config.GetType();
            object instance = config;
            FieldInfo field = null;
            while (attribute.Contains('.') && type != null && instance != null)
            {
                string attr = attribute.Substring(0, attribute.IndexOf("."));
                attribute = attribute.Substring(attr.Length + 1);

                if (!type.IsArray)
                {
                    // Type.GetField with a name alone searches public fields, so non-public fields
                    // cannot be reached through a path.
                    field = type.GetField(attr);
                    if (field != null)
                    {
                        type = field.FieldType;
                        instance = field.GetValue(instance);
                    }
                    else
                    {
                        type = null;
                        instance = null;
                    }
                }
                else
                {
                    // An array level treats the segment as a zero-based index and takes the type
                    // from the element object itself, so later segments resolve against its
                    // runtime type.
                    int index = Convert.ToInt32(attr);
                    if (instance is Array)
                    {
                        Array temp = (Array)instance;
                        int counter = 0;
                        foreach (object element in temp)
                        {
                            if (counter == index)
                            {
                                type = element.GetType();
                                instance = element;
                                break;
                            }
                            counter++;
                        }
                    }
                }
            }
            if (attribute != "" && type != null && instance != null)
            {
                result = new ReflectionField();
                result.field = type.GetField(attribute);
                result.instance = instance;
            }
            return result;
        }

        /// <summary>
        /// Recurses into class-typed fields and into each array element, using the element's index
        /// as a path segment, and skips strings at every level. Each non-static leaf value is
        /// converted to long through its string form, so it must be text that Convert.ToInt64
        /// accepts.
        /// </summary>
        public static Dictionary<string, long> analyse(string prefix, object ana)
        {
            Dictionary<string, long> result = new Dictionary<string, long>();
            foreach (FieldInfo fieldInfo in ana.GetType().GetFields())
            {
                Type type = fieldInfo.FieldType;
                if (type.IsArray)
                {
                    Array arr = (Array)fieldInfo.GetValue(ana);
                    for (int i = 0; i < arr.Length; i++)
                    {
                        var element = arr.GetValue(i);
                        // Concat followed by ToDictionary rebuilds the result on each merge and
                        // throws if two paths yield the same key.
                        result = result.Concat(analyse(prefix + "." + fieldInfo.Name + "." + i, element)).ToDictionary(e => e.Key, e => e.Value);
                    }
                }
                else if (type.IsClass && type != typeof(string)) // Class
                {
                    result = result.Concat(analyse(prefix + "." + fieldInfo.Name, fieldInfo.GetValue(ana))).ToDictionary(e => e.Key, e => e.Value);
                }
                else
                {
                    if (!fieldInfo.IsStatic && type != typeof(string))
                    {
                        string key = prefix + "." + fieldInfo.Name;
                        // The leading dot left by an empty prefix is removed here, e.g.
                        // ".limits.0.max" becomes "limits.0.max".
                        key = key.Trim(new char[] { '.' });
                        result.Add(key, Convert.ToInt64(fieldInfo.GetValue(ana).ToString()));
                    }
                }
            }
            return result;
        }
    }
}
