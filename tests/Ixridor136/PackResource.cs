using System.Collections;
using System.IO;
using System.Xml.Linq;
using Ixridor_1_3_6.communication;

namespace Tests.Ixridor136
{
    /// <summary>
    /// The plug-in's pack resources (res/...), read from the assembly's ".g" resources as WPF's
    /// pack URIs would, since WPF itself does not run here.
    /// </summary>
    internal static class PackResource
    {
        public static string Text(string path)
        {
            var assembly = typeof(IxridorDevice).Assembly;
            var resources = new System.Resources.ResourceManager(assembly.GetName().Name + ".g", assembly);
            using var reader = new StreamReader(resources.GetStream(path));
            return reader.ReadToEnd();
        }

        /// <summary>The strings of a res/lang/&lt;locale&gt;.xaml dictionary by key.</summary>
        public static IDictionary Dictionary(string locale)
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var dict = new Hashtable();
            foreach (var e in XDocument.Parse(Text("res/lang/" + locale + ".xaml")).Root.Elements())
                dict[(string)e.Attribute(x + "Key")] = e.Value;
            return dict;
        }
    }
}
