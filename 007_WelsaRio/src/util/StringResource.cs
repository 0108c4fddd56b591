/*
 * Loads name-to-text pairs from an embedded XML string file per language and looks them up by
 * name.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace WelsaRio.util
{
	public class StringResource
	{
		private static Dictionary<string,string> strings = new Dictionary< string,string>();
		
		public static void load(string language) {
			using (XmlReader reader = XmlReader.Create(new StringReader(UITool.getStringResource("res/strings_"+language+".xml"))))
			{
				string name = "";
				while (reader.Read()) {
					switch (reader.NodeType) {
						case XmlNodeType.Element:
							name = reader.GetAttribute("name");
							break;
						case XmlNodeType.Text:
							// Each text node is stored under the name attribute of the latest
							// element; a repeated name throws ArgumentException.
							strings.Add(name, reader.Value);
							break;
					}
				}
			}
		}
		
		public static string getString(string res) {
			// Unknown names yield an empty string.
			string s = "";
			try{ 
			s = strings[res];
			}
			catch {}
			
			return s;
		}

	}
}
