/*
 * Start page of the setup assistant, offering four routes. The guided assistant and the preset
 * route each fill the frame with their own sequence of pages and reset the device config. Import
 * loads a configuration file and closes the assistant. Exit restores defaults and closes it. The
 * type field records which route was last taken, so that returning to this page can decide whether
 * the existing page list is kept or rebuilt. While this page is shown, RC input is enabled, the
 * navigation buttons are disabled and the axes are reset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.util;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.pages.setupassistant.model;
using System.IO;
using Microsoft.Win32;
using Ixridor_1_1_1.pages.setupassistant.servo;
using Ixridor_1_1_1.pages.setupassistant.sensor;
using Ixridor_1_1_1.pages.setupassistant.model;

namespace Ixridor_1_1_1.pages.setupassistant
{
        /// <summary>
        /// Interaction logic for Welcome.xaml
        /// </summary>
        public partial class Welcome: UserControl, SetupAssistantPageInterface
        {
			private SetupAssistantFrame parentFrame          = null;
			/// <summary>
			/// 0 means no route chosen yet; set to TYPE_ASSISTANT or TYPE_PRESELECT only after the
			/// matching click has advanced the frame.
			/// </summary>
			private int                 type                 = 0;
			private const int           TYPE_ASSISTANT       = 1;
			private const int           TYPE_PRESELECT       = 2;

			public Welcome(SetupAssistantFrame parentFrame)
			{
				this.parentFrame = parentFrame;
				
				InitializeComponent();

				this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

				lblAction.Content = "";
				btnPreset.IsEnabled = false;
				// The preset button is enabled only if app_dir\ixridor\major.minor.patch\models
				// exists and holds at least one file, checked once when the page is constructed.
				String modelsPath = Path.Combine(IxridorInterface.launcher.getData()["app_dir"],
												 "ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." +
														 		 Version.VERSION_INFO_SOFTWARE_MINOR + "." +
														 		 Version.VERSION_INFO_SOFTWARE_PATCH + "\\models");

				if (Directory.Exists(modelsPath) && Directory.GetFiles(modelsPath).Length > 0)
				{
					btnPreset.IsEnabled = true;
				}
			}

			public String getName()
			{
				return (String)this.FindResource("SETUP_PAGE_WELCOME");
			}

			public bool canEnter()
			{
				return true;
			}

			public void activated()
			{
				// Coming back after a preset run drops every page after this one (index 1 onward),
				// so the next click starts from a clean list; an assistant run keeps its pages.
				if (this.type == TYPE_PRESELECT)
				{
					parentFrame.deletePagesFrom(1);
				}

				// Navigation must go through one of this page's buttons, so back and next stay
				// disabled here.
				parentFrame.enableBackButton(false);
				parentFrame.enableNextButton(false);

				// enable RC controls
				IxridorInterface.rcInputEnabled = true;

				// set bounds to default
				SetupModeMessage message = new SetupModeMessage();
				message.reset_all_axis = 1;
				IxridorDevice.getInstance().sendMessage(SetupModeMessage.SETSETUPMODE, message.getBuffer());
				IxridorDevice.getInstance().readMessage();
				
				// Allows closing again; btnAssistant_Click and btnPreset_Click switch to asking
				// queryClose once a route starts.
				IxridorInterface.launcher.allowClose();
			}
			
			public void deactivated()
			{
				// RC input is on only while this page is shown.
				IxridorInterface.rcInputEnabled = false;
			}

			/// <summary>
			/// The four MouseEnter handlers put a help text for the hovered button in lblAction,
			/// and OnMouseLeave clears it.
			/// </summary>
			private void btnAssistant_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
			{
				lblAction.Content = (String)this.FindResource("SETUP_WELCOME_USE_ASSISTANT");
			}

			private void btnExit_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
			{
				lblAction.Content = (String)this.FindResource("SETUP_WELCOME_USE_MANUAL");
			}

			private void btnImport_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
			{
				lblAction.Content = (String)this.FindResource("SETUP_WELCOME_USE_IMPORT");
			}

			private void btnPreset_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
			{
				lblAction.Content = (String)this.FindResource("SETUP_WELCOME_USE_PRESELECT");
			}

			private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
			{
				lblAction.Content = "";
			}

			private void btnAssistant_Click(object sender, RoutedEventArgs e)
			{
				// The page list and config are rebuilt only when the last route was not the
				// assistant; returning here and choosing the assistant again keeps the pages
				// already built and the settings made on them.
				if (this.type != TYPE_ASSISTANT)
				{
					parentFrame.deletePagesFrom(1);

					// M-LINK receivers get ReceiverCheck, all others get ReceiverType to choose a
					// receiver.
					if (!VersionHelper.isMLINK(IxridorDevice.getInstance().versionInfo))
					{
						parentFrame.addPage(new ReceiverType(parentFrame));
					}
					else
					{
						parentFrame.addPage(new ReceiverCheck(parentFrame));
					}
					parentFrame.addPage(new ReceiverHint(parentFrame));

					parentFrame.addPage(new StickAssignThrottle(parentFrame));
					parentFrame.addPage(new StickAssignAileron(parentFrame));
					parentFrame.addPage(new StickAssignElevator(parentFrame));
					parentFrame.addPage(new StickAssignRudder(parentFrame));
					parentFrame.addPage(new StickAssignFlightphase(parentFrame));

					parentFrame.addPage(new ModelType(parentFrame));
					parentFrame.addPage(new PinoutDelta(parentFrame));
					parentFrame.addPage(new PinoutNormal(parentFrame));
					parentFrame.addPage(new PinoutVTail(parentFrame));

					parentFrame.addPage(new ServoCheckAileron(parentFrame));
					parentFrame.addPage(new ServoCheckElevator(parentFrame));
					parentFrame.addPage(new ServoCheckRudder(parentFrame));

					parentFrame.addPage(new SensorOrientation(parentFrame));
					parentFrame.addPage(new SensorcheckAileron(parentFrame));
					parentFrame.addPage(new SensorcheckElevator(parentFrame));
					parentFrame.addPage(new SensorcheckRudder(parentFrame));
					// The order of addPage calls sets the order of the pages in the frame.
					parentFrame.addPage(new AssistantFinished(parentFrame));

					// load default config
					IxridorDevice.getInstance().resetConfiguration(false);
					
					SetupModeMessage message = new SetupModeMessage();
					message.reset_all_axis = 1;
					IxridorDevice.getInstance().sendMessage(SetupModeMessage.SETSETUPMODE, message.getBuffer());
					IxridorDevice.getInstance().readMessage();
				}

				parentFrame.showNextPage();
				// type is set after showNextPage, so the check above sees the previous route.
				this.type = TYPE_ASSISTANT;

				IxridorInterface.launcher.queryClose((String)this.FindResource("SETUP_RUNNING_CLOSE_QUESTION"));
			}
	
			private void btnPreset_Click(object sender, RoutedEventArgs e)
			{
				// Unlike the assistant route, this always rebuilds the list and reloads the
				// default config, starting with ModelPreselect and leaving out ModelType.
				parentFrame.deletePagesFrom(1);
				parentFrame.addPage(new ModelPreselect(parentFrame));
				if (!VersionHelper.isMLINK(IxridorDevice.getInstance().versionInfo))
				{
					parentFrame.addPage(new ReceiverType(parentFrame));
				}
				else
				{
					parentFrame.addPage(new ReceiverCheck(parentFrame));
				}
				parentFrame.addPage(new ReceiverHint(parentFrame));
				parentFrame.addPage(new StickAssignThrottle(parentFrame));
				parentFrame.addPage(new StickAssignAileron(parentFrame));
				parentFrame.addPage(new StickAssignElevator(parentFrame));
				parentFrame.addPage(new StickAssignRudder(parentFrame));
				parentFrame.addPage(new StickAssignFlightphase(parentFrame));
				parentFrame.addPage(new PinoutDelta(parentFrame));
				parentFrame.addPage(new PinoutNormal(parentFrame));
				parentFrame.addPage(new PinoutVTail(parentFrame));
				parentFrame.addPage(new ServoCheckAileron(parentFrame));
				parentFrame.addPage(new ServoCheckElevator(parentFrame));
				parentFrame.addPage(new ServoCheckRudder(parentFrame));
				parentFrame.addPage(new SensorOrientation(parentFrame));
				parentFrame.addPage(new SensorcheckAileron(parentFrame));
				parentFrame.addPage(new SensorcheckElevator(parentFrame));
				parentFrame.addPage(new SensorcheckRudder(parentFrame));
				parentFrame.addPage(new AssistantFinished(parentFrame));

				// load default config
				IxridorDevice.getInstance().resetConfiguration(false);
				
				SetupModeMessage message = new SetupModeMessage();
				message.reset_all_axis = 1;
				IxridorDevice.getInstance().sendMessage(SetupModeMessage.SETSETUPMODE, message.getBuffer());
				IxridorDevice.getInstance().readMessage();

				parentFrame.showNextPage();
				this.type = TYPE_PRESELECT;

				IxridorInterface.launcher.queryClose((String)this.FindResource("SETUP_RUNNING_CLOSE_QUESTION"));
			}

			private void btnImport_Click(object sender, RoutedEventArgs e)
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();

        		openFileDialog.Title = (String)this.FindResource("IMPORT_TITLE");

				openFileDialog.InitialDirectory = IxridorInterface.userDataPath;
				openFileDialog.Filter = (String)this.FindResource("IXRIDOR_CONFIGFILE") + " (*.wcf)|*.wcf";
				// ShowDialog returns a nullable bool; only an explicit true proceeds, so a
				// cancelled dialog leaves everything unchanged.
				Nullable<bool> result = openFileDialog.ShowDialog();

				if (result == true)
				{
					try
					{
						String fileName = openFileDialog.FileName;

						IxridorDevice.getInstance().loadSystemConfigFromFile(fileName);

						// imported configs are not default configs
						IxridorDevice.getInstance().setConfigValue("system.is_default", 0L);

						// write config to the device
						IxridorDevice.getInstance().sendConfiguration(false);

						MessageToast toast = new MessageToast((String)this.FindResource("IMPORT_CONFIG_SUCCESSFUL"), Window.GetWindow(this), false);
						toast.Show();
					}
					catch (Exception ex)
					{
						MessageToast toast = new MessageToast((String)this.FindResource("IMPORT_CONFIG_FAILED"), Window.GetWindow(this), true);
						toast.Show();

						// The failure toast is shown and the handler returns, so setup mode is
						// not left.
						return;
					}

					// Reached only when loading, flagging and sending all succeeded; the device
					// then leaves setup mode and the assistant frame closes.
					IxridorDevice.getInstance().sendMessage(SetupModeMessage.EXITSETUPMODE);
					IxridorDevice.getInstance().readMessage();

					parentFrame.close();
				}
			}
			
			private void btnExit_Click(object sender, RoutedEventArgs e)
			{
				// Exit first resets the configuration with true, unlike the false used by both
				// routes, then sends it to the device.
				IxridorDevice.getInstance().resetConfiguration(true);
				IxridorDevice.getInstance().sendConfiguration(false);
				// Raises the config-available event so listeners refresh with the reset
				// configuration before setup mode is left.
				IxridorDevice.getInstance().fireSystemConfigAvailable(); // force update

				IxridorDevice.getInstance().sendMessage(SetupModeMessage.EXITSETUPMODE);
				IxridorDevice.getInstance().readMessage();
      
				parentFrame.close();
			}
		}
    }
