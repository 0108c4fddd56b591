/*
 * Reads, writes and lists the numeric fields of an object graph through reflection, addressing
 * each by a dot-separated path such as "speed.data". analyse flattens public instance fields into
 * path-to-value pairs, while getAttribute and setAttribute resolve the same paths through
 * getField, so a key from analyse can be passed back to read or change one value. Array elements
 * are addressed by numeric path segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Speedsensor.communication
{
    public class ReflectionHelper
    {
        private class ReflectionField
        {
            public FieldInfo field;
            public Object instance;
        }

        /// <summary>
        /// Returns true only when the path resolves to an Int32 or Int64 field and the value is
        /// stored; any other field type, a missing field or any exception gives false, and for
        /// Int32 fields the long is cast down.
        /// </summary>
        public static bool setAttribute(string attribute, long value, Object config)
        {
            bool done = false;
            try
            {
                ReflectionField reflectionField = getField(attribute, config);

                if (reflectionField != null && reflectionField.field != null)
                {
                    if (reflectionField.field.FieldType.Name == "Int32")
                    {
                        int val = (int)value;
                        reflectionField.field.SetValue(reflectionField.instance, val);
                        done = true;
                    }
                    else if (reflectionField.field.FieldType.Name == "Int64")
                    {
                        reflectionField.field.SetValue(reflectionField.instance, value);
                        done = true;
                    }
                }
            }
            catch
            {
                done = false;
            }

            return done;
        }

        /// <summary>
        /// Returns null when the path does not resolve or the field holds neither int nor long; it
        /// catches nothing, so a non-numeric index segment throws FormatException here.
        /// </summary>
        public static long? getAttribute(string attribute, Object config)
        {
            long? value = null;

            ReflectionField reflectionField = getField(attribute, config);

            if (reflectionField != null && reflectionField.field != null)
            {
                Object obj = reflectionField.field.GetValue(reflectionField.instance);
                if (obj is int)
                {
                    value = (int)obj;
                }
                else if (obj is long)
                {
                    value = (long)obj;
                }
            }
            return value;
        }

        /// <summary>
        /// Consumes the path one segment at a time: for "speed.data" on a StatusMessage, "speed"
        /// moves type and inst to that MSBSettings object, and "data" is left as the final field
        /// name.
        /// </summary>
        private static ReflectionField getField(string attribute, Object config)
        {
            ReflectionField reflectionField = null;
            Type type = config.GetType();
            Object inst = config;

            FieldInfo field = null;

            // An unknown segment name clears type and inst, so the method returns null.
            while ((attribute.Contains('.')) && (type != null) && (inst != null))
            {
                string nextStep = attribute.Substring(0, attribute.IndexOf("."));
                attribute = attribute.Substring(nextStep.Length + 1);

                if (!type.IsArray)
                {
                    field = type.GetField(nextStep);
                    if (field != null)
                    {
                        type = field.FieldType;
                        inst = field.GetValue(inst);
                    }
                    else
                    {
                        type = null;
                        inst = null;
                        break;
                    }
                }
                else
                {
                    // On an array the segment is an index, and items are counted through
                    // IEnumerable until that index is reached; if no item has it, type and inst
                    // stay on the array.
                    int pos = Convert.ToInt32(nextStep);
                    int id = 0;

                    System.Collections.IEnumerable enumerable = inst as System.Collections.IEnumerable;
                    if (enumerable != null)
                    {
                        foreach (var item in enumerable)
                        {
                            if (id == pos)
                            {
                                type = item.GetType();
                                inst = item;
                                break;
                            }
                            id++;
                        }
                    }
                }
            }

            // An empty final segment, as from a path ending in '.', returns null; an unknown final
            // name still returns an entry whose field is null, which callers check.
            if ((attribute != "") && (type != null) && (inst != null))
            {

                reflectionField = new ReflectionField();
                reflectionField.field = type.GetField(attribute);
                reflectionField.instance = inst;
            }

            return reflectionField;
        }

        /// <summary>
        /// Recurses into array elements and into non-static class-typed fields and builds keys from
        /// the prefix, field names and array indexes; analyse("", status) gives keys like
        /// "speed.msb_id". Nested objects and arrays must be non-null, and a key produced twice
        /// makes ToDictionary throw.
        /// </summary>
        public static Dictionary<string, long> analyse(string prefix, Object ana)
        {
            Dictionary<string, long> erg = new Dictionary<string, long>();

            Type t = ana.GetType();
            FieldInfo[] attributes = t.GetFields();

            foreach (FieldInfo field in attributes)
            {
                Type type = field.FieldType;
                if (type.IsArray)
                {
                    Array new_ana = (Array)field.GetValue(ana);
                    for (int i = 0; i < new_ana.Length; i++)
                    {
                        Object temp_ana = new_ana.GetValue(i);
                        erg = erg.Concat(analyse(prefix + "." + field.Name + "." + i, temp_ana)).ToDictionary(e => e.Key, e => e.Value);
                    }
                }
                else if (type.IsClass && !field.IsStatic)
                {
                    erg = erg.Concat(analyse(prefix + "." + field.Name, field.GetValue(ana))).ToDictionary(e => e.Key, e => e.Value);
                }
                else
                {
                    if (!field.IsStatic)
                    {
                        string name = prefix + "." + field.Name;
                        // The prefix starts empty, so the joined name begins with '.', which Trim
                        // removes.
                        name = name.Trim('.');
                        // Enums convert by their underlying value; other fields go through ToString
                        // so any numeric field converts; non-numeric values such as bool throw
                        // FormatException.
                        erg.Add(name, type.IsEnum ? Convert.ToInt64(field.GetValue(ana)) : Convert.ToInt64(field.GetValue(ana).ToString()));
                    }
                }
            }
            return erg;
        }
    }
}
