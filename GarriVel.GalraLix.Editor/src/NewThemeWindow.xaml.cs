/*
 * Dialog shown when a new theme is created. The user picks Basic or Advanced mode, a tempo on a
 * slider and, optionally, "don't show again"; callers read Mode, Tempo and DontShowAgain after it
 * closes. The constructors chain, each building on the previous one. The settings constructor
 * clamps the default tempo into the model's range and checks a radio button, and the showCancel
 * constructor shows either Cancel or the checkbox. adjustLayout hides the tempo controls when the
 * model has no tempo or Basic is checked, and each hide or show moves the window height by 90.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GarriVel.GalraLix.Tools;
using GarriVel.Tools;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Interaction logic for NewThemeWindow.xaml
    /// </summary>
    public partial class NewThemeWindow
    {
        #region Read-only fields

        /// <summary>
        /// Null when only the parameterless constructor is used.
        /// </summary>
        private readonly ModelSettings modelSettings;

        #endregion

        #region Properties

        public WorkingMode Mode
        {
            get
            {
                // Basic when its radio button is checked, otherwise Advanced.
                return ((bool)radioButtonBasic.IsChecked) ? WorkingMode.Basic : WorkingMode.Advanced;
            }
        }

        public bool DontShowAgain
        {
            get
            {
                return ((bool)checkBoxDontShowAgain.IsChecked);
            }
        }

        public int Tempo
        {
            get
            {
                // The double slider value is truncated to int; the ValueChanged handler keeps it
                // on multiples of 200.
                return (int)sliderTempo.Value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public NewThemeWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mode">The working mode.</param>
        /// <param name="settings"><code>ModelSettings</code> that contains the model settings</param>
        public NewThemeWindow(WorkingMode mode, ModelSettings settings)
            : this()
        {
            this.modelSettings = settings;
            var tempo = this.modelSettings.DefaultTempo;
            // For a model without tempo, the controls are hidden once here; the radio handlers
            // test SupportTempo, so they never adjust the layout again for such a model and the
            // height is not reduced twice.
            if (!this.modelSettings.SupportTempo)
            {
                this.adjustLayout(true);
            }

            // Clamps into the model's range: with default 50, minimum 200 and maximum 1000, the
            // slider starts at 200.
            if (tempo < this.modelSettings.MinimumTempo)
            {
                tempo = this.modelSettings.MinimumTempo;
            }
            else if (tempo > this.modelSettings.MaximumTempo)
            {
                tempo = this.modelSettings.MaximumTempo;
            }

            this.sliderTempo.Value = tempo;

            // The checked radio button decides Mode's initial value.
            if (mode == WorkingMode.Basic)
            {
                this.radioButtonBasic.IsChecked = true;
            }
            else
            {
                this.radioButtonAdvanced.IsChecked = true;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public NewThemeWindow(WorkingMode mode, bool showCancel, ModelSettings modelSettings)
            : this(mode, modelSettings)
        {
            // Without Cancel the button is collapsed and disabled, and the early return leaves the
            // checkbox visible so the user can still opt out.
            this.buttonCancel.IsEnabled = showCancel;
            this.buttonCancel.Visibility = (showCancel) ? Visibility.Visible : Visibility.Collapsed;
            if (!showCancel)
            {
                return;
            }

            this.checkBoxDontShowAgain.IsEnabled = false;
            this.checkBoxDontShowAgain.Visibility = Visibility.Hidden;
            // Thickness is a struct, so a new one is built with its bottom reduced by 44, matching
            // the 44 removed from Height once the checkbox is hidden.
            this.lineHorizontalBottom.Margin = new Thickness(this.lineHorizontalBottom.Margin.Left, this.lineHorizontalBottom.Margin.Top, this.lineHorizontalBottom.Margin.Right, this.lineHorizontalBottom.Margin.Bottom - 44);
            this.Height -= 44;
        }

        #endregion

        #region Event Handlers

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void sliderTempo_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Snaps to the nearest multiple of 200: 350 gives 1.75, rounded to 2, so 400.
            // Math.Round rounds halves to even, so 300 becomes 400 and 100 becomes 0.
            var stepIndex = (int)Math.Round(this.sliderTempo.Value / 200);
            this.sliderTempo.Value = stepIndex * 200;
        }

        private void radioButtonBasic_Checked(object sender, RoutedEventArgs e)
        {
            if (this.modelSettings.SupportTempo)
            {
                // Paired with the Unchecked handler: each call moves the height by 90 in opposite
                // directions, so the calls must alternate to restore the original size.
                this.adjustLayout(true);
            }
        }

        private void radioButtonBasic_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.modelSettings.SupportTempo)
            {
                this.adjustLayout(false);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// <see cref="Window"/>
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        /// <summary>
        /// <see cref="FXWindow"/>
        /// </summary>
        protected override void SetCorrectLanguage()
        {
            this.Title = Properties.Resources.NewThemeMenu.ToUpper();

            this.labelChooseMode.Content = Properties.Resources.ChooseMode;
            this.radioButtonBasic.Content = Properties.Resources.Basic;
            this.radioButtonAdvanced.Content = Properties.Resources.Advanced;

            this.labelTempo.Content = Properties.Resources.ThemeTempo;
            this.labelSlow.Content = Properties.Resources.Slow;
            this.labelFast.Content = Properties.Resources.Fast;

            this.checkBoxDontShowAgain.Content = Properties.Resources.DoNotShowAgain;

            this.buttonOk.Content = Properties.Resources.Ok.ToUpper();
            this.buttonCancel.Content = Properties.Resources.Cancel.ToUpper();
        }

        /// <summary>
        /// Changes the layout to hide the tempo relate controls and window size.
        /// </summary>
        /// <param name="isBasicMode">Basic or advanced mode.</param>
        private void adjustLayout(bool isBasicMode)
        {
            // All tempo-related controls share one visibility rule: collapsed in Basic mode,
            // visible otherwise.
            this.lineHorizontalMiddle.Visibility = (isBasicMode) ? Visibility.Collapsed : Visibility.Visible;
            this.sliderTempo.IsEnabled = !isBasicMode;
            this.sliderTempo.Visibility = (isBasicMode) ? Visibility.Collapsed : Visibility.Visible;
            this.labelSlow.Visibility = (isBasicMode) ? Visibility.Collapsed : Visibility.Visible;
            this.labelFast.Visibility = (isBasicMode) ? Visibility.Collapsed : Visibility.Visible;
            this.labelTempo.Visibility = (isBasicMode) ? Visibility.Collapsed : Visibility.Visible;
            // Collapsing the controls removes 90 from the height and showing them adds it back.
            this.Height += (isBasicMode) ? -90 : 90;
        }

        #endregion
    }
}
