/*
 * Modal dialog for choosing a tempo with a slider. The constructor sets the slider bounds from
 * ModelSettings, and the Tempo setter clamps values to the same bounds. Every slider change is
 * snapped to a multiple of SmallChange. OK and Cancel set DialogResult, and a left press anywhere
 * unhandled drags the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GarriVel.GalraLix.Editor.Properties;
using GarriVel.GalraLix.Tools;
using GarriVel.Tools;

namespace GarriVel.GalraLix.Editor
{
    public partial class TempoWindow : FXWindow
    {
        /// <summary>
        /// Supplies the tempo bounds. It is fixed at construction.
        /// </summary>
        private readonly ModelSettings modelSettings;

        public int Tempo
        {
            // The getter truncates the slider's double value to an int.
            get { return (int)sliderTempo.Value; }
            set
            {
                int tempo = value;
                // Out-of-range values are pulled to the nearest bound. With MinimumTempo 2 and
                // MaximumTempo 8, setting 0 stores 2 and setting 11 stores 8.
                if (tempo < modelSettings.MinimumTempo)
                {
                    tempo = modelSettings.MinimumTempo;
                }
                else if (tempo > modelSettings.MaximumTempo)
                {
                    tempo = modelSettings.MaximumTempo;
                }

                sliderTempo.Value = tempo;
            }
        }

        public TempoWindow(ModelSettings settings)
        {
            InitializeComponent();

            modelSettings = settings;
            sliderTempo.Minimum = modelSettings.MinimumTempo;
            sliderTempo.Maximum = modelSettings.MaximumTempo;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult works only when the window was opened with ShowDialog.
            // Otherwise WPF throws InvalidOperationException.
            DialogResult = false;
            Close();
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void sliderTempo_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Rounds to the nearest step. Value 7.3 with SmallChange 0.5 gives 14.6, which rounds
            // to 15, so the value becomes 7.5. Math.Round rounds halves to even, so 7.25 gives 14
            // and becomes 7.0. SmallChange must be non-zero.
            int steps = (int)Math.Round(sliderTempo.Value / sliderTempo.SmallChange);
            sliderTempo.Value = steps * sliderTempo.SmallChange;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // DragMove needs the left button to be down, which is always the case in this handler.
            DragMove();
        }

        protected override void SetCorrectLanguage()
        {
            // ToUpper uses the current culture.
            Title = Properties.Resources.ThemeTempo.ToUpper();

            labelTempo.Content = Properties.Resources.ThemeTempo;
            labelSlow.Content = Properties.Resources.Slow;
            labelFast.Content = Properties.Resources.Fast;

            buttonOk.Content = Properties.Resources.Ok.ToUpper();
            buttonCancel.Content = Properties.Resources.Cancel.ToUpper();
        }
    }
}
