/*
 * Settings dialog that exposes polling interval, temperature unit and startup mode as properties
 * over a SettingsRegistryData object. Each unit or startup pair reads and writes one shared flag
 * in opposite senses, so setting one to true makes its partner false. When no data object is
 * supplied, the getters return fixed defaults and the setters do nothing. OK and Cancel set
 * DialogResult and close, leaving the caller to decide whether to keep the changes written into
 * the data.
 */
using GarriVel.ThermalControls.App.Controls;
using GarriVel.ThermalControls.Controller.Properties;
using GarriVel.ThermalControls.Tools;
using GarriVel.ThermalControls.Tools.Classes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarriVel.ThermalControls.Controller
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : GarriVel.Tools.FXWindow
    {
        public SettingsRegistryData Data { get; private set; }

        //Properties
        public int PollingInterval
        {
            // Without data the interval reads as 1, Celsius reads true and Windows startup reads
            // true, so one option in each pair still appears selected.
            get { return Data != null ? Data.PollingInterval : 1; }
            set { if (Data == null) return; Data.PollingInterval = value; }
        }

        public bool IsCelsius
        {
            get { return Data == null || Data.TemperatureInCelsius; }
            set { if (Data == null) return; Data.TemperatureInCelsius = value; }
        }

        public bool IsFahrenheit
        {
            get { return Data != null && !Data.TemperatureInCelsius; }
            // Setting Fahrenheit to false stores Celsius as true; for example, writing true stores
            // TemperatureInCelsius = false, and IsCelsius then reads false.
            set { if (Data == null) return; Data.TemperatureInCelsius = !value; }
        }

        public bool IsManualStartup
        {
            get { return Data != null && Data.ManualStartup; }
            set { if (Data == null) return; Data.ManualStartup = value; }
        }

        public bool IsWindowsStartup
        {
            get { return Data == null || !Data.ManualStartup; }
            // ManualStartup is the stored flag; Windows startup is simply its negation.
            set { if (Data == null) return; Data.ManualStartup = !value; }
        }

        //Constructor
        public SettingsWindow()
        {
            // Leaves Data null, so every property falls back to its defaults and edits are
            // discarded.
            InitializeComponent();
        }

        public SettingsWindow(SettingsRegistryData data)
        {
            // Assigned before InitializeComponent, so the properties already report the stored
            // values while the window's content is built.
            Data = data;
            InitializeComponent();
        }

        //Event handling
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // Setters write straight into Data as the user edits, so Cancel does not undo them;
            // the caller must act on the false result itself.
            this.DialogResult = true;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            setInvisibleToTaskManager();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Lets a left-button press anywhere on the window start dragging it.
            this.DragMove();
        }

        //Methods
        protected override void SetCorrectLanguage()
        {
            this.Title = Properties.Resources.Settings.ToUpper();
            buttonOk.Content = Properties.Resources.Ok.ToUpper();
            buttonCancel.Content = Properties.Resources.Cancel.ToUpper();
            labelInterval.Content = Properties.Resources.Interval.ToUpper();
            // The slider's low and high descriptions keep their resource casing, unlike the
            // upper-cased labels and buttons.
            slideBoxInterval.LowValueDescription = Properties.Resources.LowerTempDescription;
            slideBoxInterval.HighValueDescription = Properties.Resources.HigherTempDescription;
            labelDisplayUnit.Content = Properties.Resources.DisplayUnit.ToUpper();
            radioButtonCelsius.Content = Properties.Resources.Celsius.ToUpper();
            radioButtonFahrenheit.Content = Properties.Resources.Fahrenheit.ToUpper();
            labelStartupMode.Content = Properties.Resources.StartupMode.ToUpper();
            radioButtonManual.Content = Properties.Resources.ManualMode.ToUpper();
            radioButtonWindows.Content = Properties.Resources.WindowsMode.ToUpper();
        }

        private void setInvisibleToTaskManager()
        {
            WindowsPropertiesSetter setter = new WindowsPropertiesSetter();
            setter.SetInvisibleToTaskManager(this);
        }
    }
}
