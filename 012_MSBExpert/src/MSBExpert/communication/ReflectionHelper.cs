/*
 * Reads and writes numeric fields deep inside a configuration object, addressed by a dotted path,
 * and lists every such field with its path. getField walks the path one segment at a time. A name
 * selects a public field, and a number selects the element at that position when the current type
 * is an array. setAttribute and getAttribute accept only int and long targets. analyse produces
 * keys in the same path form, so its keys can be passed back to the other two.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MSBExpert.communication {
    public class ReflectionHelper {
        /// <summary>
        /// Pairs the final field with the object that holds it, because GetValue and SetValue need
        /// that owner.
        /// </summary>
        private class ReflectionField {
            public FieldInfo field;
            public object instance;
        }

        /// <summary>
        /// Returns false when the path does not resolve, the field is neither int nor long, or
        /// reflection throws. For an int field the long value is cast to int before it is stored.
        /// </summary>
        public static bool setAttribute(String attribute, long value, object config) {
            bool ret = false;
            try {
                ReflectionField rfield = getField(attribute, config);

                if (rfield != null && rfield.field != null) {
                    if (rfield.field.FieldType.Name == "Int32") {
                        int ival = (int)value;
                        rfield.field.SetValue(rfield.instance, ival);
                        ret = true;
                    }
                    else if (rfield.field.FieldType.Name == "Int64") {
                        Int64 ival = value;
                        rfield.field.SetValue(rfield.instance, ival);
                        ret = true;
                    }
                }
            }
            catch {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Unresolved paths and fields of other types give null.
        /// </summary>
        public static long? getAttribute(String attribute, object config) {
            long? ret = null;
            ReflectionField rfield = getField(attribute, config);

            if (rfield != null && rfield.field != null) {
                object ret_value = rfield.field.GetValue(rfield.instance);
                if (ret_value is int) {
                    ret = (int)ret_value;
                }
                else if (ret_value is long) {
                    ret = (long)ret_value;
                }
            }
            return ret;
        }

        /// <summary>
        /// For "motors.1.speed" the walk takes field motors, then element 1 of it, then looks up
        /// field speed on that element. An unknown name ends the walk with null. An index past the
        /// end leaves the walk on the array itself, so the last lookup finds no field.
        /// </summary>
        private static ReflectionField getField(String attribute, object config) {
            ReflectionField ret = null;
            Type previous = config.GetType();
            Object reference = config;
            FieldInfo info = null;

            while (attribute.Contains('.') && previous != null && reference != null) {
                String newprefix = attribute.Substring(0, attribute.IndexOf("."));
                attribute = attribute.Substring(newprefix.Length + 1);
                if (previous.IsArray == false) {
                    info = previous.GetField(newprefix);
                    if (info != null) {
                        previous = info.FieldType;
                        reference = info.GetValue(reference);
                    }
                    else {
                        previous = null;
                        reference = null;
                    }
                }
                else {
                    // A segment that is not a number throws FormatException here.
                    int index = Convert.ToInt32(newprefix);
                    IEnumerable array = reference as IEnumerable;
                    if (array != null) {
                        int i = 0;
                        foreach (var item in array) {
                            if (i == index) {
                                previous = item.GetType();
                                reference = item;
                                break;
                            }
                            i++;
                        }
                    }
                }
            }

            if (attribute != "" && previous != null && reference != null) {
                ret = new ReflectionField();
                ret.field = previous.GetField(attribute);
                ret.instance = reference;
            }

            return ret;
        }

        /// <summary>
        /// Recurses into arrays by element index and into class-typed fields by name. Every other
        /// field that is neither a string nor static becomes a leaf and is converted to long
        /// through its text form. The leading dot from an empty prefix is trimmed only at the
        /// leaves, so analyse("", cfg) yields keys such as "motors.0.speed".
        /// </summary>
        public static Dictionary<String, long> analyse(String prefix, object ana) {
            Dictionary<String, long> values = new Dictionary<string, long>();
            FieldInfo[] fields = ana.GetType().GetFields();
            foreach (FieldInfo field in fields) {
                Type t = field.FieldType;
                if (t.IsArray) {
                    Array a = (Array)field.GetValue(ana);
                    for (int i = 0; i < a.Length; i++) {
                        Object o = a.GetValue(i);
                        values = values.Concat(analyse(prefix + "." + field.Name + "." + i, o)).ToDictionary(e => e.Key, e => e.Value);
                    }
                }
                else if (t.IsClass == true && t != typeof(String)) {
                    values = values.Concat(analyse(prefix + "." + field.Name, field.GetValue(ana))).ToDictionary(e => e.Key, e => e.Value);
                }
                else if (field.IsStatic == false && t != typeof(String)) {
                    String name = prefix + "." + field.Name;
                    name = name.Trim(new char[] { '.' });
                    values.Add(name, Convert.ToInt64(field.GetValue(ana).ToString()));
                }
            }
            return values;
        }
    }
}
