namespace CockpitSX.util
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// A model file of the drive's MODELDATA folder, named "&lt;number&gt;_&lt;name&gt;.xml", with
    /// the model type and link ID scanned from its text. The model list and the backup scan read
    /// their rows through it.
    /// </summary>
    public class ModelFile
    {
        public int Number;
        public string Name;
        /// <summary>
        /// The text of &lt;modelType&gt;; null when it cannot be read, so the type stays unknown.
        /// </summary>
        public string ModelType;
        /// <summary>
        /// The text of &lt;linkID&gt; when it parses as a 16-bit integer, otherwise "".
        /// </summary>
        public string LinkID = "";
        public string Filename;

        /// <summary>
        /// Only files named "&lt;number&gt;_&lt;name&gt;.xml" (any case) are listed, sorted by full path.
        /// A name whose part before "_" is not a number is skipped.
        /// </summary>
        public static List<ModelFile> list(string modelDataPath)
        {
            List<ModelFile> models = new List<ModelFile>();
            if (Directory.Exists(modelDataPath)) {
                String[] files = Directory.GetFiles(modelDataPath);
                Array.Sort(files);
                foreach (String file in files) {
                    // Upper-cased, so the model name shown to the user is upper case too. For
                    // example "3_Glider.xml" becomes number 3, name "GLIDER".
                    String name = Path.GetFileName(file).ToUpper();
                    int number;
                    if (name.IndexOf("_") != -1 && name.EndsWith(".XML") && int.TryParse(name.Substring(0, name.IndexOf("_")), out number)) {
                        ModelFile model = fromName(name);
                        model.Filename = file;
                        // An unreadable file is still listed, its type unknown.
                        string text = "";
                        try { text = File.ReadAllText(file); } catch { }
                        model.read(text);
                        models.Add(model);
                    }
                }
            }
            return models;
        }

        /// <summary>
        /// Splits an upper-cased "NUMBER_NAME.XML"; without an underscore Substring throws.
        /// </summary>
        public static ModelFile fromName(string fn)
        {
            String no = fn.Substring(0, fn.IndexOf("_"));
            String mname = fn.Substring(fn.IndexOf("_")+1);
            mname = mname.Substring(0, mname.Length-".xml".Length);

            ModelFile model = new ModelFile();
            model.Number = Convert.ToInt32(no);
            model.Name = mname;
            return model;
        }

        public void read(string text)
        {
            try {
                // A simple text scan rather than an XML parse. If the tag is missing the exception
                // is swallowed and the type stays unknown.
                String tmp2 = text.Substring(text.IndexOf("<modelType>") + "<modelType>".Length);
                ModelType = tmp2.Substring(0, tmp2.IndexOf("<")).Trim();
            }
            catch { }

            try
            {
                String tmp2 = text.Substring(text.IndexOf("<linkID>") + "<linkID>".Length);
                tmp2 = tmp2.Substring(0, tmp2.IndexOf("<")).Trim();

                // Used only as a check: linkID is kept only if the text parses as a 16-bit
                // integer, otherwise it stays empty.
                short num = Convert.ToInt16(tmp2);
                LinkID = tmp2;
            }
            catch { }
        }
    }
}
