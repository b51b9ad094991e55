using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using GarriVel.GalraLix.Communication;
using GarriVel.GalraLix.Tester.Properties;
using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.Tools.Classes;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.Tools;


namespace GarriVel.GalraLix.Tester
{
  /// <summary>
  /// GalraLixTester main form.
  /// </summary>
  public partial class TesterMainForm : FXWindow
  {
    #region Constants

    private const string PRODUCT_KEY_BASE = "Software\\Cyberel\\Cyberel GalraLix";
    private const string WOW_PRODUCT_KEY_BASE = "Software\\Wow6432Node\\Cyberel\\Cyberel GalraLix";

    #endregion


    #region Fields

    private readonly CommunicationServiceFirmwareExtended communicationService = ObjectFactory.NewCommunicationServiceFirmwareExtended();
    private readonly ControllerStatusEventManager controllerStatusManager = new ControllerStatusEventManager();
    private readonly ManualResetEvent wait = new ManualResetEvent(false);

    private bool workingOnFirmware;
    private readonly GalraLixDeviceRepository deviceRepository;

    #endregion


    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public TesterMainForm()
    {
      //ControllerStatus is disabled while the tester is running.
      controllerStatusManager.Disable();

      deviceRepository = ObjectFactory.NewGalraLixDeviceRepository();
      InitializeComponent();
      
      // Needs InitializeComponent first, because it touches the named controls.
      resetTesterLayout();
    }
    #endregion


    #region Overridden methods

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonDown(e);
      // Lets the window be dragged by clicking anywhere on it.
      DragMove();
    }


    protected override void SetCorrectLanguage()
    {
      Title = Properties.Resources.TesterName.ToUpper();
      groupboxBoardInfo.Header  = Properties.Resources.BoardInfo;
      labelFirmwareVersion.Content = Properties.Resources.FirmwareVersion;
      labelUpgradingTo .Content = Properties.Resources.UpgradingTo;
      buttonFirmwareUpgrade.Content = Properties.Resources.FirmwareUpgrade;
      buttonLedsInRED.Content = Properties.Resources.SetRed;
      buttonLedsInGREEN.Content = Properties.Resources.SetGreen;
      buttonLedsInBLUE.Content = Properties.Resources.SetBlue;
      buttonLedsInWHITE.Content = Properties.Resources.SetWhite;
      buttonReset.Content = Properties.Resources.ResetTester.ToUpper();
      buttonClose.Content = Properties.Resources.Close.ToUpper();
    }


    #endregion


    #region Form events

    /// <summary>
    /// Actions performed when ContentRendered event raised.
    /// </summary>
    /// <param name="sender">Form's instance</param>
    /// <param name="e">Event arguments</param>
    private void FXWindow_ContentRendered(object sender, EventArgs e)
    {
      setBoardInfo();

      // This runs after the first render, so in factory mode the window is visible while the
      // upgrade runs. The app closes whatever the result.
      var factory = (bool)Application.Current.Properties["Factory"];
      if (factory)
      {
        //If tester running in Factory mode, then start the upgrading firmware process and exit app - no user interactiveness required.
        upgradeEEPROM();
        Close();
        return;
      }

      var model = (string)Application.Current.Properties["Model"];
      if (model != "")
      {
        communicationService.WriteModel(model);
        Close();
      }
    }

    /// <summary>
    /// Actions performed when buttonLedsInRED clicked.
    /// </summary>
    /// <param name="sender">Button's instance</param>
    /// <param name="e">Event arguments</param>
    private void buttonLedsInRED_Click(object sender, RoutedEventArgs e)
    {
      processButtonAction(TestingAction.AllInRed);
    }

    /// <summary>
    /// Actions performed when buttonLedsInGREEN clicked.
    /// </summary>
    /// <param name="sender">Button's instance</param>
    /// <param name="e">Event arguments</param>
    private void buttonLedsInGREEN_Click(object sender, RoutedEventArgs e)
    {
      processButtonAction(TestingAction.AllInGreen);
    }

    /// <summary>
    /// Actions performed when buttonLedsInBLUE clicked.
    /// </summary>
    /// <param name="sender">Button's instance</param>
    /// <param name="e">Event arguments</param>
    private void buttonLedsInBLUE_Click(object sender, RoutedEventArgs e)
    {
      processButtonAction(TestingAction.AllInBlue);
    }

    /// <summary>
    /// Actions performed when buttonLedsInWHITE clicked.
    /// </summary>
    /// <param name="sender">Button's instance</param>
    /// <param name="e">Event arguments</param>
    private void buttonLedsInWHITE_Click(object sender, RoutedEventArgs e)
    {
      processButtonAction(TestingAction.AllInWhite);
    }

    /// <summary>
    /// Actions performed when buttonReset clicked.
    /// </summary>
    /// <param name="sender">Button's instance</param>
    /// <param name="e">Event arguments</param>
    private void buttonReset_Click(object sender, RoutedEventArgs e)
    {
      resetTesterLayout();
      // Reconnects if needed before resetting, then reads the board info again so the header and
      // icon match the new state.
      communicationService.ConnectIfNeeded();
      communicationService.Reset(ResetModifiers.None);
      setBoardInfo();
    }

    /// <summary>
    /// Actions performed when buttonClose click.
    /// </summary>
    /// <param name="sender">Button's instance</param>
    /// <param name="e">Event arguments</param>
    private void buttonClose_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Actions performed when FXWindow is closed.
    /// </summary>
    /// <param name="sender">Window's instance</param>
    /// <param name="e">Event arguments</param>
    private void FXWindow_Closing(object sender, CancelEventArgs e)
    {
      //If the board is working on the firmware and 
      //user wants to close the tester, we don't let him do that...
      if (workingOnFirmware)
      {
        // Closing is refused while the worker thread writes the firmware.
        e.Cancel = true;
        return;
      }

      // Resources are released before ControllerStatus is enabled again.
      deviceRepository.Dispose();
      communicationService.Dispose();

      //Re-enable ControllerStatus.
      controllerStatusManager.Enable();
    }

    /// <summary>
    /// Actions performed when buttonFirmwareUpgrade clicked.
    /// </summary>
    /// <param name="sender">Button's instance</param>
    /// <param name="e">Event arguments</param>
    private void buttonFirmwareUpgrade_Click(object sender, RoutedEventArgs e)
    {
      upgradeEEPROM();
    }
    
    /// <summary>
    /// Write model and exit if needed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FXWindow_Loaded(object sender, RoutedEventArgs e)
    {
      writeModelAndExitInNormalMode();
      writeModelToRegistryAndExitIfNeeded();
    }

    /// <summary>
    /// If not upgrading firmware and model supplied, write model to tool and exit.
    /// </summary>
    private void writeModelAndExitInNormalMode()
    {
      var factory = (bool)Application.Current.Properties["Factory"];
      var model = (string)Application.Current.Properties["Model"];
      if (factory || model == "") return;
      
      communicationService.WriteModel(model);
      Close();
    }

    #endregion

    /// <summary>
    /// Reads the firmware version and fills the UI accordingly.
    /// </summary>
    /// <returns>True if version could be read, false if not.</returns>
    private bool readVersion()
    {
      // Cleared first so a failed read does not leave the previous version on screen.
      labelResultFirmwareVersion.Content = "";
      labelResultUpgradingTo.Content = "";

      string chassisVersion;
      bool retVal = communicationService.ReadFirmwareVersion(out chassisVersion);

      if (retVal)
      {
        labelResultFirmwareVersion.Content = chassisVersion;
      }

      setUpgradeToInfo();

      return retVal;
    }

    /// <summary>
    /// Fills the UpgradingTo info of the UI depending on files founded.
    /// </summary>
    private void setUpgradeToInfo()
    {
      try
      {
        var firmwareVersionFilename = Path.GetFileNameWithoutExtension(communicationService.GetLatestFirmwareFile());
        FirmwareVersionFormatter firmwareVersionFormatter = ObjectFactory.NewFirmwareVersionFormatter();

        if (firmwareVersionFilename.IndexOf("_") != -1)
        {
          // Example: a file named "board_1234" shows the formatted form of 1234.
          labelResultUpgradingTo.Content = firmwareVersionFormatter.ToString(
            Convert.ToInt32(firmwareVersionFilename.Substring(firmwareVersionFilename.LastIndexOf('_') + 1)));
        }
        else
        {
          labelResultUpgradingTo.Content = "";
        }
      }
      catch
      {
        labelResultUpgradingTo.Content = "";
      }
    }


    /// <summary>
    /// Returns -1 if there is a new firmware files, 0 if we are working with the latest version available 
    /// and 1 if there is newer firmware on the board than the firmware files we have...
    /// </summary>
    /// <returns>-1 if there is a new firmware files, 0 if we are working with the latest version available and 1 if there is newer firmware on the board than the firmware files we have.</returns>
    private int compareFirmwareVersionVsFirmwareFile()
    {
      try
      {
        //Find out the latest version from firmware files.
        var firmwareFile = Path.GetFileNameWithoutExtension(communicationService.GetLatestFirmwareFile());

        // An empty file name counts as "same version", so no upgrade is done.
        if (firmwareFile.Length == 0)
        {
          return 0;
        }

        // Takes the digits after the last '_'. With no '_', LastIndexOf gives -1 and the whole
        // name is parsed. Example: file "board_1234" with chassis version "12.34" gives 1234 vs
        // 1234, which returns 0.
        firmwareFile = firmwareFile.Substring(firmwareFile.LastIndexOf('_') + 1);
        var latestDateFirmwareFile = Convert.ToInt32(firmwareFile);
        string chassisVersion;

        communicationService.ReadFirmwareVersion(out chassisVersion);
        // Dots are removed so the chassis version can be compared as one integer with the file
        // number.
        chassisVersion = chassisVersion.Replace(".", "");
        var dateChassisVersion = Convert.ToInt32(chassisVersion);

        return dateChassisVersion.CompareTo(latestDateFirmwareFile);
      }
      catch
      {
      }

      // Any exception while reading or parsing either version ends up here, and needToUpgrade
      // treats -1 as "upgrade needed".
      return -1;
    }



    /// <summary>
    /// Sets all board's mode information in appropriate labels.
    /// </summary>
    private void setBoardInfo()
    {
      var hasChassisVersion = readVersion();

      if (!hasChassisVersion)
      {
        // With no version read, the header tells bootloader mode apart from no board at all.
        if (communicationService.ChassisStatus == ChassisStatus.BootloaderMode)
        {
          groupboxBoardInfo.Header = Properties.Resources.BoardInfo + " (" + Properties.Resources.BootloaderMode + ") ";
        }
        else
        {
          groupboxBoardInfo.Header = Properties.Resources.BoardInfo + " (" + Properties.Resources.NoBoardDetectedInfo + ") ";
        }
      }
      else
      {
        groupboxBoardInfo.Header = Properties.Resources.BoardInfo;
      }

      Icon = (!hasChassisVersion) ? ImagesLoader.AlienOFFHead : ImagesLoader.AlienONHead;
    }
 
    /// <summary>
    /// Resets our UI depending on factory mode or not.
    /// </summary>
    private void resetTesterLayout()
    {
      // Layout is left alone while firmware is being written, because prepareUpgradeControls owns
      // these controls during that time.
      if (workingOnFirmware)
      {
        return;
      }

      var factory = (bool)Application.Current.Properties["Factory"];
      var enableUpgrade = (bool)Application.Current.Properties["EnableUpgrade"];
      
      progressbarStatus.Value = 0;
      progressbarStatus.Visibility = Visibility.Visible;

      if (factory)
      {
        setFactoryLayout();
        return;
      }

      setStandardLayout(enableUpgrade);
    }

    /// <summary>
    /// Sets our user interface in Factory mode.
    /// </summary>
    private void setFactoryLayout()
    {
      buttonClose.Visibility = Visibility.Hidden;
      buttonReset.Visibility = Visibility.Hidden;
      buttonFirmwareUpgrade.Visibility = Visibility.Hidden;
      buttonLedsInRED.Visibility = Visibility.Hidden;
      buttonLedsInGREEN.Visibility = Visibility.Hidden;
      buttonLedsInBLUE.Visibility = Visibility.Hidden;
      buttonLedsInWHITE.Visibility = Visibility.Hidden;
      lineHorizontalBottom.Visibility = Visibility.Hidden;
      labelResultUpgrade.Visibility = Visibility.Hidden;
      labelResultRED.Visibility = Visibility.Hidden;
      labelResultGREEN.Visibility = Visibility.Hidden;
      labelResultBLUE.Visibility = Visibility.Hidden;
      labelResultWHITE.Visibility = Visibility.Hidden;
      // Puts the progress bar just below the board-info box, which spans 36 + 80 = 116, and
      // shrinks the window to 161 so only the box and the bar remain visible.
      progressbarStatus.Margin = new Thickness(23.549, 120.019, 0, 0);
      progressbarStatus.Width = 349.706;
      Height = 161;
      Width = 397;
      Title = Properties.Resources.FirmwareUpgrade;
    }

    /// <summary>
    /// Sets our user interface in standard mode.
    /// </summary>
    /// 
    private void setStandardLayout(bool enableUpgrade)
    {
      buttonFirmwareUpgrade.IsEnabled = enableUpgrade;
      // LED tests form a chain, red then green then blue then white. Green, blue and white start
      // disabled and processAction enables them one at a time. Red is enabled here only when the
      // upgrade is skipped; otherwise upgradeEEPROM enables it after a successful upgrade.
      buttonLedsInRED.IsEnabled = !enableUpgrade;
      buttonLedsInGREEN.IsEnabled = false;
      buttonLedsInBLUE.IsEnabled = false;
      buttonLedsInWHITE.IsEnabled = false;
      labelResultUpgrade.Visibility = Visibility.Hidden;
      labelResultRED.Visibility = Visibility.Hidden;
      labelResultGREEN.Visibility = Visibility.Hidden;
      labelResultBLUE.Visibility = Visibility.Hidden;
      labelResultWHITE.Visibility = Visibility.Hidden;
      labelResultUpgrade.Content = "";
      labelResultRED.Content = "";
      labelResultGREEN.Content = "";
      labelResultBLUE.Content = "";
      labelResultWHITE.Content = "";

      if (!enableUpgrade)
      {
        labelResultUpgrade.Content = Properties.Resources.Skipped.ToUpper();
        labelResultUpgrade.Visibility = Visibility.Visible;
        progressbarStatus.Visibility = Visibility.Hidden;
        buttonFirmwareUpgrade.IsEnabled = false;
        buttonLedsInRED.IsEnabled = true;
        buttonLedsInRED.Focus();
      }
      else
      {
        buttonFirmwareUpgrade.Focus();
      }
    }

    /// <summary>
    /// Processes button action depending on called button.
    /// </summary>
    /// <param name="action"></param>
    private void processButtonAction(TestingAction action)
    {
      switch (action)
      {
        case TestingAction.AllInRed:
          processAction(TestingAction.AllInRed, labelResultRED, buttonLedsInRED, buttonLedsInGREEN);
          break;
        case TestingAction.AllInGreen:
          processAction(TestingAction.AllInGreen, labelResultGREEN, buttonLedsInGREEN, buttonLedsInBLUE);
          break;
        case TestingAction.AllInBlue:
          processAction(TestingAction.AllInBlue, labelResultBLUE, buttonLedsInBLUE, buttonLedsInWHITE);
          break;
        case TestingAction.AllInWhite:
          processAction(TestingAction.AllInWhite, labelResultWHITE, buttonLedsInWHITE, null);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Actions performed for any action in tester.
    /// </summary>
    /// <param name="action"></param>
    /// <param name="currentLabel"></param>
    /// <param name="currentButton"></param>
    /// <param name="nextButton"></param>
    private void processAction(TestingAction action, Label currentLabel, Button currentButton, Button nextButton)
    {
      var ok = testAction(action);
      currentLabel.Content = (ok) ? Properties.Resources.Succesful.ToUpper() : Properties.Resources.Failed.ToUpper();
      currentLabel.Foreground = (ok) ? Brushes.LawnGreen : Brushes.LightCoral;
      currentLabel.Visibility = Visibility.Visible;
      // On success the current step is locked and the next one is unlocked. On failure the current
      // step stays enabled for a retry and the next one stays disabled.
      currentButton.IsEnabled = !ok;
      if (nextButton != null)
      {
        nextButton.IsEnabled = ok;
        if (nextButton.IsEnabled)
        {
          nextButton.Focus();
        }
      }
      else if (ok)
      {
        buttonReset.Focus();
      }
    }

    /// <summary>
    /// Enum with testing actions: lightening in actual RGB colours.
    /// </summary>
    private enum TestingAction
    {
      AllInRed,
      AllInGreen,
      AllInBlue,
      AllInWhite
    }

    /// <summary>
    /// Depending on the action passed as parameter, performs the action and shows a MessageBox informing about the process.
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    private bool testAction(TestingAction action)
    {
      string question = "";
      var commandList = new List<byte[]>();
      uint allLeds = 0;

      //Mask for all leds in device...
      for (var i = 0; i < 20; i++)
      {
        // Sets bits 0 to 19, so allLeds = 0xFFFFF (1048575), which addresses twenty LEDs.
        allLeds |= (uint)(1 << i);
      }

      switch (action)
      {
        case TestingAction.AllInRed:
          question = Properties.Resources.RedQuestion;
          // Every colour case shares the same second colour; only the first colour differs.
          addCommandToList(allLeds, ActionEnum.FadeToFinal, commandList, "FFFF0000", "FF000000");
          break;
        case TestingAction.AllInGreen:
          question = Properties.Resources.GreenQuestion;
          addCommandToList(allLeds, ActionEnum.FadeToFinal, commandList, "FF00FF00", "FF000000");
          break;
        case TestingAction.AllInBlue:
          question = Properties.Resources.BlueQuestion;
          addCommandToList(allLeds, ActionEnum.FadeToFinal, commandList, "FF0000FF", "FF000000");
          break;
        case TestingAction.AllInWhite:
          question = Properties.Resources.WhiteQuestion;
          addCommandToList(allLeds, ActionEnum.FadeToFinal, commandList, "FFFFFFFF", "FF000000");
          break;
      }
      
      var tester = Properties.Resources.TesterName.ToUpper();
      var result = MsgBoxResult.No;
      var ok = false;
      var data = createVisualizationData(ResetModifiers.ResetPowerState, 200, false, commandList);
      // ok is true if at least one device accepted the visualization. With no devices, or if every
      // device rejects it, the board error is shown instead of the question.
      deviceRepository.AllDevices.ForEach(device => ok |= communicationService.SetVisualization(device.ProductId, data));

      if (ok)
      {
        result = MsgBox.Show(tester, question, MsgBoxIcon.Question, MsgBoxButtons.YesNo);
      }
      else
      {
        MsgBox.Show(tester, Properties.Resources.BoardError);
      }

      // Only a Yes from the user counts as success, so a board error also returns false.
      return (result == MsgBoxResult.Yes);
    }

    /// <summary>
    /// For the intended action, converts the action to ByteCommands and appends them to the command list.
    /// </summary>
    /// <param name="usedLeds"></param>
    /// <param name="actionType"></param>
    /// <param name="commandList"></param>
    /// <param name="color1"></param>
    /// <param name="color2"></param>
    private void addCommandToList(uint usedLeds, ActionEnum actionType, List<byte[]> commandList, string color1, string color2)
    {
      var packetConverter = new PacketConverter();
      commandList.AddRange(packetConverter.ConvertToByteArray(actionType, 1, 0, usedLeds, color1, color2, true));
    }

    /// <summary>
    /// Checks if upgrade or downgrade process of firmware is needed.
    /// 
    /// Upgrade is not needed when the chassis firmware is
    /// the same than the latest firmware file found.
    /// </summary>
    /// <returns></returns>
    private bool needToUpgrade()
    {
      var force = (bool)Application.Current.Properties["Force"];
      // Force skips the version comparison completely.
      if (force) return true;

      var firmwareComparedStatus = compareFirmwareVersionVsFirmwareFile();
      if (firmwareComparedStatus < 0) return true; //If the chassis firmware is older than the latest firmware file, we need to upgrade...
      
      //If we reach this point, the firmware is the same than the latest firmware file or the
      //firmware is newer than the file. We ask the user what wants to do...
      var factory = (bool)Application.Current.Properties["Factory"];

      if (firmwareComparedStatus == 0) //We are working with the last version of firmware available...
      {
        if (!factory)
        {
          var message = Properties.Resources.SameFirmwareInfo;
          var tester = Properties.Resources.TesterName.ToUpper();
          MsgBox.Show(tester, message, MsgBoxIcon.Information, MsgBoxButtons.OK);
        }

        return false; //No upgrading...
      }

      //The chassis has a newer firmware than the firmware file...
      var result = MsgBoxResult.Yes;

      if (!factory)
      {
        var message = Properties.Resources.OlderFirmwareQuestion;
        var tester = Properties.Resources.TesterName.ToUpper();
        result = MsgBox.Show(tester, message, MsgBoxIcon.Question, MsgBoxButtons.YesNo);
      }

      return (result == MsgBoxResult.Yes); // User force us to do a downgrade....
    }

    /// <summary>
    /// Update the firmware on the chassis board.
    /// </summary>
    private void upgradeEEPROM()
    {
      // Guards against re-entry while an upgrade is already in progress, since messages are still
      // pumped during the upgrade.
      if (workingOnFirmware) return;

      var factory = (bool)Application.Current.Properties["Factory"];
      var model = (string)Application.Current.Properties["Model"];
      // Read before needToUpgrade, which may show dialogs.
      var noCheck = (bool)Application.Current.Properties["NoCheck"];

      if (!needToUpgrade()) return;

      prepareUpgradeControls(true);
      var ok = launchUpgradingFirmwareThread(noCheck);
      if (ok) setBoardInfo();
      prepareUpgradeControls(false);
      // Must come after prepareUpgradeControls(false), because it overrides the upgrade button's
      // enabled state. After a success the button stays disabled; after a failure it stays enabled
      // so the upgrade can be retried.
      prepareResultData(ok);

      if (!ok) return;

      //Write model if supplied.
      if (model != "")
      {
        communicationService.WriteModel(model);
      }
      if (factory) return; // if executed by factory... return. If not, focus back the button.
      
      buttonLedsInRED.IsEnabled = true;
      buttonLedsInRED.Focus();
    }

    /// <summary>
    /// Configures UI during upgrade process.
    /// </summary>
    /// <param name="upgrading">True if upgrade is in progress.</param>
    private void prepareUpgradeControls(bool upgrading)
    {
      // This flag is what FXWindow_Closing and resetTesterLayout check, so it must be true before
      // the worker starts and false only after it has finished.
      workingOnFirmware = upgrading;
      progressbarStatus.IsIndeterminate = upgrading;
      progressbarStatus.Visibility = (upgrading) ? Visibility.Visible : Visibility.Hidden;
      labelResultUpgrade.Visibility = (upgrading) ? Visibility.Hidden : Visibility.Visible;
      buttonFirmwareUpgrade.IsEnabled = !upgrading;
      buttonReset.IsEnabled = !upgrading;
      buttonClose.IsEnabled = !upgrading;
    }

    /// <summary>
    /// Fills result labels and buttons depending on the result.
    /// </summary>
    /// <param name="ok">True if the operation returned with no errors.</param>
    private void prepareResultData(bool ok)
    {
      buttonFirmwareUpgrade.IsEnabled = !ok;
      labelResultUpgrade.Content = (ok) ? Properties.Resources.Succesful.ToUpper() : Properties.Resources.Failed.ToUpper();
      labelResultUpgrade.Foreground = (ok) ? Brushes.LawnGreen : Brushes.LightCoral;
    }

    /// <summary>
    /// Does the firmware upgrading process with a thread.
    /// </summary>
    /// <param name="noCheck">True if the written firmware must not be verified. False if it must.</param>
    private bool launchUpgradingFirmwareThread(bool noCheck)
    {
      var thread = new Thread(upgradingFirmwareThread);
      var upgradeData = new UpgradeData(!noCheck);
      var doEventsService = new DoEventsService();

      // Reset before starting the worker, so a signal left from an earlier run cannot end the wait
      // loop at once.
      wait.Reset();
      thread.Start(upgradeData);

      var finished = false;
      // The UI thread keeps pumping messages while the worker writes the firmware, polling the
      // event every 10 ms, so the window stays responsive. Because of this, clicks and close
      // requests can arrive during the upgrade; workingOnFirmware and the disabled buttons are
      // what hold them off.
      while (!finished)
      {
        doEventsService.Do();
        finished = wait.WaitOne(10, false);
      }
   
      // Result is read only after the worker has signalled the event, so it already holds the
      // value from WriteFirmware.
      return upgradeData.Result;
    }

    /// <summary>
    /// Thread that does the upgrading process.
    /// </summary>
    /// <param name="upgradeData">UpgradeData containing setup information.</param>
    private void upgradingFirmwareThread(Object upgradeData)
    {
      var upgradingParameters = upgradeData as UpgradeData;
      // The event must be set on every path, including this one, or the wait loop in
      // launchUpgradingFirmwareThread never ends.
      if (upgradingParameters == null)
      {
        wait.Set();
        return;
      }

      upgradingParameters.Result = communicationService.WriteFirmware(upgradingParameters.Verifiy);
      wait.Set();
    }
      
    /// <summary>
    /// Writes to configurator's registry info the model if appropriated.
    /// </summary>
    private void writeModelToRegistryAndExitIfNeeded()
    {
      try
      {
        var writeRegistryModel = (bool)Application.Current.Properties["WriteRegistryModel"];
        if (!writeRegistryModel) return;

        var registryModel = readModelFromRegistry();
        if (String.IsNullOrWhiteSpace(registryModel))
        {
          registryModel = readModelFromChassisDevice();
          writeModelToRegistry(registryModel);
        }

        // IntPtr.Size tells the bitness of this process, not of the OS. In a 32-bit process the
        // Software path is already redirected to the 32-bit view, so there is only one place to
        // write.
        if (IntPtr.Size != 8)
        {
          //On 32 bits systems there is nothing else to write, close the app...
          Close();
          return;
        }
        
        //For 64 bits systems, double check the key Software/Wow6432Node/Cyberel as well...
        registryModel = readModelFromRegistry64();
        if (!String.IsNullOrWhiteSpace(registryModel))
        {
          //If the model is present in the registry, close the app...
          Close();
          return;
        }

        //Write info in registry...
        var modelName = readModelFromChassisDevice();
        writeModelToRegistry64(modelName);
        Close();
      }
      catch (Exception ex)
      {
        var capTitle = Properties.Resources.TesterName.ToUpper();
        MsgBox.Show(capTitle, ex.ToString());
      }
    }

    /// <summary>
    /// Returns Model information of device directly connected to the board.
    /// </summary>
    /// <returns> Model name of device directly connected to the board. Unsupported if there are no device connected to the chassis.</returns>
    private string readModelFromChassisDevice()
    {
      // "Unsupported" is what ends up in the registry when no chassis device is present.
      return communicationService.ChassisDevice == null ? "Unsupported" : communicationService.ChassisDevice.Model;
    }

    /// <summary>
    /// Reads the model from registry if available.
    /// </summary>
    /// <returns>Model name if available, empty if model info is not present in registry.</returns>
    private string readModelFromRegistry()
    {
      var modelName = "";
      var key = Registry.LocalMachine.OpenSubKey(TesterMainForm.PRODUCT_KEY_BASE, false);
      if (key == null) return modelName;
      
      var keyValue = key.GetValue("Model");
      // Non-string values are ignored, so the caller treats them the same as a missing model.
      if (keyValue is string && !String.IsNullOrEmpty(keyValue.ToString()))
      {
        modelName = keyValue.ToString(); 
      }

      return modelName;
    }

    /// <summary>
    /// Reads the model from registry if available.
    /// </summary>
    /// <returns>Model name if available, empty if model info is not present in registry.</returns>
    private string readModelFromRegistry64()
    {
      var modelName = "";
      var key = Registry.LocalMachine.OpenSubKey(TesterMainForm.WOW_PRODUCT_KEY_BASE, false);
      if (key == null) return modelName;
      
      var keyValue = key.GetValue("Model");
      if (keyValue is string && !String.IsNullOrEmpty(keyValue.ToString()))
      {
        modelName = keyValue.ToString();
      }

      return modelName;
    }

    /// <summary>
    /// Writes model in configurator's registry info.
    /// </summary>
    /// <param name="modelName">Modelname to write to registry.</param>
    private void writeModelToRegistry(string modelName)
    {
      var key = Registry.LocalMachine.OpenSubKey(TesterMainForm.PRODUCT_KEY_BASE, true);

      //Opening the key failed... write the value to HKLM with createSubKey...
      if (key == null)
      {
        var keyName = @"Cyberel\Cyberel GalraLix";
        key = Registry.LocalMachine.OpenSubKey("Software", true);

        if (key == null) return;
        
        // CreateSubKey builds the nested path. The key is then opened again for writing, and if
        // any step yields null nothing is written.
        key.CreateSubKey(keyName);
        key = Registry.LocalMachine.OpenSubKey(@"Software\" + keyName, true);
        if (key == null) return;
      }

      key.SetValue("Model", modelName);
    }


    /// <summary>
    /// Writes model in configurator's registry info for 64 bit systems.
    /// </summary>
    /// <param name="modelName">Modelname to write to registry.</param>
    private void writeModelToRegistry64(string modelName)
    {
      var key = Registry.LocalMachine.OpenSubKey(TesterMainForm.WOW_PRODUCT_KEY_BASE, true);

      //Opening the key failed... write the value to HKLM with createSubKey...
      if (key == null)
      {
        var keyName = @"Cyberel\Cyberel GalraLix";
        key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node", true);

        if (key == null) return;

        // CreateSubKey builds the nested path. The key is then opened again for writing, and if
        // any step yields null nothing is written.
        key.CreateSubKey(keyName);
        key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\" + keyName, true);
        if (key == null) return;
      }

      key.SetValue("Model", modelName);
    }
     
 
    /// <summary>
    /// Create a new visualization data.
    /// </summary>
    /// <param name="modifiers">ResetModifiers to convert to a device's reset modifiers.</param>
    /// <param name="tempo">Tempo to use in visualization.</param>
    /// <param name="overridePowerState">True if power state should be overriden.</param>
    /// <param name="packets">Packets to contain by the visualization data.</param>
    /// <returns>New visualization data for current deviceId with information specified in parameters.</returns>
    private VisualizationData createVisualizationData(ResetModifiers modifiers, int tempo, bool overridePowerState, List<byte[]> packets)
    {
      return communicationService.NewVisualizationData(modifiers, tempo, overridePowerState, packets);
    }
  }
}
