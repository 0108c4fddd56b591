/*
 * Reads an XML description of external programs into ProgramInfo objects and finds the one
 * matching a device ID. load walks the file node by node. It keeps the program and locale being
 * built and the name of the last opened element, and assigns each text node according to that
 * name. getProgramInfo then searches the loaded list by ID prefix.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace WelsaRio.util
{
    public class LegacyProgramHelper
    {
        /// <summary>
        /// Filled by load; each call appends, so loading a second file keeps the first file's
        /// entries too.
        /// </summary>
        private List<ProgramInfo> programList = new List<ProgramInfo>();

        public LegacyProgramHelper()
        {
        }

        public void load(string xml)
        {
            /*return if file is not existing*/
            if (!(File.Exists(xml)))
            {
                // A missing file is not an error: the list stays as it was.
                return;
            }

            using (XmlReader reader = XmlReader.Create(File.OpenRead(xml)))
            {

                ProgramInfo program = null;
                ProgramInfo.Locale locale = null;

                // Name of the most recently opened element, which routes the text that follows.
                // The expected structure is program elements holding executable, id and locale
                // elements, with each locale holding windowtitle and name elements.
                string current = "";
                string currentName = "";

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element.
                            if (reader.Name == "program")
                            {
                                program = new ProgramInfo();
                            }
                            if (reader.Name == "locale")
                            {
                                locale = new ProgramInfo.Locale();
                                locale.name = reader.GetAttribute("name");
                            }
                            if (reader.Name == "name")
                            {
                                // The id attribute of a name element becomes the key for the title
                                // text that follows it.
                                currentName = reader.GetAttribute("id");
                            }
                            current = reader.Name;
                            break;

                        case XmlNodeType.Comment: // The node is a comment.                    
                            break;

                        case XmlNodeType.Text: // The node is text.
                            if (current == "executable")
                            {
                                program.programPath = reader.Value;
                            }
                            else if (current == "id")
                            {
                                // A program can list several IDs, each added in file order.
                                program.deviceIDList.Add(reader.Value);
                            }
                            else if (current == "windowtitle")
                            {
                                locale.windowName = reader.Value;
                            }
                            else if (current == "name")
                            {
                                // A second name with the same id in one locale makes
                                // Dictionary.Add throw ArgumentException.
                                locale.titleList.Add(currentName, reader.Value);
                            }
                            break;
                        case XmlNodeType.XmlDeclaration:
                        case XmlNodeType.ProcessingInstruction:
                            break;
                        case XmlNodeType.EndElement: // The node is the end of an element.
                            if (reader.Name == "program")
                            {
                                // A program is stored only at its closing tag, after all its
                                // children have been read.
                                if (program != null)
                                {
                                    programList.Add(program);
                                }
                                program = null;
                            }
                            if (reader.Name == "locale")
                            {
                                if (locale != null)
                                {
                                    // Locales are keyed by their name attribute, so a repeated
                                    // locale name within one program throws ArgumentException.
                                    program.localeList.Add(locale.name, locale);
                                }
                                locale = null;
                            }
                            break;

                    }
                }
            }
        }

        public ProgramInfo getProgramInfo(string deviceID)
        {
            foreach (ProgramInfo programInfo in this.programList)
            {
                foreach (string model in programInfo.deviceIDList)
                {

                    // Matching is by prefix, with programs and IDs tried in file order, so the
                    // first hit wins: an ID "AB" already matches device "AB12" even if a later
                    // program lists "AB12". Returns null when nothing matches.
                    if (deviceID.StartsWith(model))
                    {
                        return programInfo;
                    }
                }
            }

            return null;
        }
    }
}
