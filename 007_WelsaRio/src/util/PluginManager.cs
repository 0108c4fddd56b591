/*
 * Loads every DLL in a folder, finds concrete classes implementing HandlerInterface and creates
 * one instance of each, applying a name filter to the Ixridor family. Returns null when the folder
 * is missing and an empty collection when no type qualifies.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections.Generic;

using Launcher.Device;
using Launcher.Tool;

namespace WelsaRio.util
{
    public class PluginManager {

        public static ICollection<HandlerInterface> loadPlugins(string path) { 

            if (Directory.Exists(path)) {
                string[] dllFileNames = Directory.GetFiles(path, "*.dll");    

                ICollection<Assembly> assemblies = new List<Assembly>(dllFileNames.Length);
                foreach (string dllFile in dllFileNames) {
                    // Throws BadImageFormatException for a DLL that is not a .NET assembly, which
                    // aborts the whole load.
                    AssemblyName an = AssemblyName.GetAssemblyName(dllFile);
                    Assembly assembly = Assembly.Load(an);
                    assemblies.Add(assembly);
                }

                Type pluginType = typeof(HandlerInterface);
                ICollection<Type> pluginTypes = new List<Type>();
                foreach (Assembly assembly in assemblies){
                    if (assembly != null) {
                        // GetTypes throws ReflectionTypeLoadException if a type's dependency
                        // cannot be resolved; the types that did load are still searched.
                        Type[] types;
                        try {
                            types = assembly.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e) {
                            types = Array.FindAll(e.Types, t => t != null);
                        }

                        foreach (Type type in types) {
                            // Interfaces and abstract classes are skipped because they cannot be
                            // instantiated; the interface is found by its full name.
                            if (!type.IsInterface && !type.IsAbstract && (type.GetInterface(pluginType.FullName) != null)) {
                                pluginTypes.Add(type);
                            }
                        }
                    }
                }


                ICollection<HandlerInterface> plugins = new List<HandlerInterface>(pluginTypes.Count);
                foreach (Type type in pluginTypes) {
					bool add = false;
					// Of the types whose name contains "Ixridor" (case-sensitive), only
					// IxridorDispatcher is created.
					if (type.Name.Contains("Ixridor")) {
						// Exact, case-sensitive comparison.
						if (type.Name == "IxridorDispatcher")
							add = true;
					}
					else {
						// assume all other drivers are ok
						add = true;
					}
					
					if (add) {
						// Needs a public parameterless constructor; otherwise CreateInstance
						// throws and no collection is returned.
						HandlerInterface plugin = (HandlerInterface)Activator.CreateInstance(type);
						plugins.Add(plugin);
					}
                }

                return plugins;
            }
            return null;
        }
    }
}
