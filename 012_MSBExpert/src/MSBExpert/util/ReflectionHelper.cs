/*
 * Reads and writes integer fields deep inside an object graph through dotted paths. A path such as
 * "ch.2.gain" names a public field, then an array index, then a field of that element. getField
 * walks such a path to the object that holds the last field. setAttribute and getAttribute use it
 * to store or read int and long values. analyse walks the other way and lists every leaf path with
 * its value, so its output can be fed back to setAttribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MSBExpert.util
{
    public class ReflectionHelper
    {
        /// <summary>
        /// Pairs the resolved field with the object that holds it, so that SetValue targets the
        /// nested instance rather than the root.
        /// </summary>
        private class ReflectionField
        {
            public FieldInfo field;

            public object instance;
        }

        public static bool setAttribute(string attribute, long value, object config)
        {
            bool result = false;
            try
            {
                ReflectionHelper.ReflectionField reflectionField = ReflectionHelper.getField(attribute, config);
                if (reflectionField != null && reflectionField.field != null)
                {
                    // Only Int32 and Int64 fields are written; other types return false. The int
                    // cast keeps the low 32 bits in the default unchecked context, e.g. 4294967297
                    // becomes 1.
                    if (reflectionField.field.FieldType.Name == "Int32")
                    {
                        int intValue = (int)value;
                        reflectionField.field.SetValue(reflectionField.instance, intValue);
                        result = true;
                    }
                    else
                    {
                        if (reflectionField.field.FieldType.Name == "Int64")
                        {
                            reflectionField.field.SetValue(reflectionField.instance, value);
                            result = true;
                        }
                    }
                }
            }
            catch
            {
                // Any exception during lookup or assignment, such as a non-numeric array index, is
                // reported as false.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns null when the path does not resolve or the field is neither int nor long; unlike
        /// setAttribute, exceptions from getField propagate.
        /// </summary>
        public static long? getAttribute(string attribute, object config)
        {
            long? result = default(long?);
            ReflectionHelper.ReflectionField reflectionField = ReflectionHelper.getField(attribute, config);
            if (reflectionField != null && reflectionField.field != null)
            {
                object value = reflectionField.field.GetValue(reflectionField.instance);
                if (value is int)
                {
                    result = (int)value;
                }
                else
                {
                    if (value is long)
                    {
                        result = (long)value;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Each pass consumes one segment before the first dot. On a non-array type the segment
        /// names a public field; on an array it is an index found by enumeration. For "ch.2.gain",
        /// "ch" moves to the array, "2" to its third element, and "gain" is looked up on that
        /// element's type.
        /// </summary>
        private static ReflectionHelper.ReflectionField getField(string attribute, object config)
        {
            ReflectionHelper.ReflectionField reflectionField = null;
            Type type = config.GetType();
            object instance = config;
            FieldInfo fieldInfo = null;
            while (attribute.Contains('.') && type != null && instance != null)
            {
                string head = attribute.Substring(0, attribute.IndexOf("."));
                attribute = attribute.Substring(head.Length + 1);
                if (!type.IsArray)
                {
                    fieldInfo = type.GetField(head);
                    if (fieldInfo != null)
                    {
                        type = fieldInfo.FieldType;
                        instance = fieldInfo.GetValue(instance);
                    }
                    else
                    {
                        // An unknown field name ends the walk, and the method returns null.
                        type = null;
                        instance = null;
                    }
                }
                else
                {
                    int index = Convert.ToInt32(head);
                    var enumerable = instance as IEnumerable;
                    if (enumerable != null)
                    {
                        int position = 0;
                        // An index past the end leaves type and instance on the array, so the
                        // final GetField finds nothing and callers see a null field.
                        foreach (object current in enumerable)
                        {
                            if (position == index)
                            {
                                type = current.GetType();
                                instance = current;
                                break;
                            }
                            position++;
                        }
                    }
                }
            }
            // A path ending in a dot leaves an empty name and yields null.
            if (attribute != "" && type != null && instance != null)
            {
                reflectionField = new ReflectionHelper.ReflectionField();
                reflectionField.field = type.GetField(attribute);
                reflectionField.instance = instance;
            }
            return reflectionField;
        }

        /// <summary>
        /// Recurses through the public fields. Array fields add ".index" per element, class fields
        /// other than string recurse as nested objects, and other non-static, non-string fields
        /// become leaves. The leading dot from the empty root prefix is trimmed at each leaf, so
        /// ".ch.0.gain" is stored as "ch.0.gain".
        /// </summary>
        public static Dictionary<String, Int64> analyse(String prefix, Object ana) 
        {
            Dictionary<String, Int64> paths = new Dictionary<String, Int64>();
            FieldInfo[] fields = ana.GetType().GetFields();
            foreach (FieldInfo fi in fields) 
            {
                Type ft = fi.FieldType;
                if (ft.IsArray) 
                {
                    Array arr = (Array)fi.GetValue(ana);
                    for (int i = 0; i < arr.Length; i++)
                    {
                        Object arri = arr.GetValue(i);
                        // ToDictionary throws if two branches produce the same path.
                        paths = paths.Concat(analyse(prefix + "." + fi.Name + "."+i, arri)).ToDictionary(e => e.Key, e => e.Value);
                    }
                } else if (ft.IsClass && ft != typeof(String)) 
                {
                    paths = paths.Concat(analyse(prefix + "." + fi.Name, fi.GetValue(ana))).ToDictionary(e => e.Key, e => e.Value);
                }
                else 
                {
                    if (!fi.IsStatic && ft != typeof(String)) 
                    {
                        String name = prefix + "." + fi.Name;
                        name = name.Trim('.');
                        // Values are converted through their text form, so a leaf whose text is
                        // not an integer makes Convert.ToInt64 throw.
                        paths.Add(name, Convert.ToInt64(fi.GetValue(ana).ToString()));
                    }
                }
            }

            return paths;
        }
    }
}
