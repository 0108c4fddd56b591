/*
 * Lists the model files in the DATA folder of the root drive as ModelItem rows and refreshes them
 * each time this control becomes the active page. Files are taken in sorted order. A file is kept
 * only if its upper-cased name has the form PTX<number>.MDL and the model file reports itself
 * valid. The model ID column is filled only when the connected firmware version is at least 3.26
 * and the model file version is at least 3.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using ProfiTX.component;
using ProfiTX.util;

namespace ProfiTX.pages
{
	/// <summary>
	/// Interaction logic for ModelEditor.xaml
	/// </summary>
	public partial class ModelEditor : UserControl
	{
		public ModelEditor(PageSwitchInterface pageSwitch)
		{
			InitializeComponent();
			Resources.MergedDictionaries.Add(ProfiTXInterface.dict);

			pageSwitch.PageChanged += OnPageChanged;
		}
	
		public void load()
		{
			// Because the list is cleared first, a missing DATA folder leaves it empty.
			modelList.Children.Clear();
			string ptxdir = System.IO.Path.Combine(ProfiTXInterface.rootDrive, "DATA");
			if (Directory.Exists(ptxdir))
			{
				string[] files = Directory.GetFiles(ptxdir);
				Array.Sort(files);
				
				foreach (string file in files)
				{
					string basename = System.IO.Path.GetFileName(file).ToUpper();
					if (basename.StartsWith("PTX") && basename.EndsWith(".MDL"))
					{
						ProfiTXModelfile mod = new ProfiTXModelfile(file);
						if (mod.valid)
						{
							// Cuts off the prefix and the extension. For PTX012.MDL, which has
							// length 10, Substring(3, 10 - 7) gives 012, which parses as 12.
							string numberStr = basename.Substring("PTX".Length, basename.Length - "PTX.MDL".Length);
							short number;
							// Skipped if the part between prefix and extension is not a number or
							// lies outside the Int16 range.
							if (!Int16.TryParse(numberStr, out number))
							{
								continue;
							}
							ModelItem nameItem = new ModelItem();
							nameItem.Number = number;
							nameItem.NumberTooltip = (string)FindResource("MODELEDITOR_TOOLTIP_NUMBER");
							nameItem.Name = mod.modelName;
							nameItem.NameTooltip = (string)FindResource("MODELEDITOR_TOOLTIP_NAME");
							nameItem.Type = (string)FindResource("MODELEDITOR_MODELTYP_" + mod.modelType);
							nameItem.TypeTooltip = (string)FindResource("MODELEDITOR_TOOLTIP_TYPE");
							// A version 3 file with the HF check disabled reads V3-HF.
							nameItem.Flags = "V" + mod.version + (mod.hfcheckdisabled ? "-HF" : "");
							nameItem.FlagsTooltip = (string)FindResource("MODELEDITOR_TOOLTIP_VERSION");
							nameItem.ModelID = "";
							if ((ProfiTXInterface.firmwareVersion != null) && (ProfiTXInterface.firmwareVersion != ""))
							{
								System.Version firmw = new System.Version(ProfiTXInterface.firmwareVersion);
								System.Version version_3_26 = new System.Version("3.26");
								if ((firmw.CompareTo(version_3_26) >= 0) && (mod.version >= 3))
								{
									// A model ID of 0 is shown as a dash.
									if (mod.modelID == 0)
									{
										nameItem.ModelID = "-";
									}
									else
									{
										nameItem.ModelID = mod.modelID.ToString();
									}
									nameItem.ModelIDTooltip = (string)FindResource("MODELEDITOR_TOOLTIP_MODELID");
								}
							}
							nameItem.Filename = file;

							modelList.Children.Add(nameItem);
						}
					}
				}
			}
		}

		void OnPageChanged(object sender, PageSwitchEventArgs args)
		{
			if (this.Equals(args.page))
			{
				load();
			}
		}
	}
}
