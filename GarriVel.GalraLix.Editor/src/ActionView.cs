/*
 * Wraps an Action so WPF bindings can show it: its type as boolean flags and a localized label,
 * its colors as strings and brushes, and its duration as an int. The constructor subscribes to the
 * action's PropertyChanged, and the handler re-raises each change under the same name. Changes to
 * Type, Color1 or Color2 also raise notifications for the derived properties that read them, so
 * bound controls refresh. Every brush property builds a new brush object on each read.
 */
using System.ComponentModel;
using System.Windows.Media;
using GarriVel.GalraLix.Editor.Properties;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    public class ActionView : INotifyPropertyChanged
    {
        /// <summary>
        /// Set once in the constructor. The action's event handler holds a reference to this view,
        /// so the view stays reachable as long as the action does.
        /// </summary>
        private readonly Action _action;

        public Action Action
        {
            get { return _action; }
        }

        public bool IsMorph
        {
            get { return _action.Type == ActionEnum.Morph; }
        }

        public bool IsPulse
        {
            get { return _action.Type == ActionEnum.Pulse; }
        }

        public bool IsColor
        {
            get { return _action.Type == ActionEnum.Color; }
        }

        /// <summary>
        /// True for every type other than PlayPowerStatus, so it is always the opposite of
        /// IsPlayPowerStatus.
        /// </summary>
        public bool IsNormalAction
        {
            get { return _action.Type != ActionEnum.PlayPowerStatus; }
        }

        public bool IsPlayPowerStatus
        {
            get { return _action.Type == ActionEnum.PlayPowerStatus; }
        }

        public string Type
        {
            get
            {
                // A type with no matching case falls through to default and returns this empty
                // string.
                string type = "";
                switch (_action.Type)
                {
                    case ActionEnum.Morph:
                        type = Resources.Morph;
                        break;
                    case ActionEnum.Pulse:
                        type = Resources.Pulse;
                        break;
                    case ActionEnum.Color:
                        type = Resources.Color;
                        break;
                    case ActionEnum.PlayPowerStatus:
                        type = Resources.PowerStatus;
                        break;
                    default:
                        break;
                }

                return type;
            }
        }

        public string Color1
        {
            get { return _action.Color1.ToString(); }
        }

        public string Color2
        {
            get { return _action.Color2.ToString(); }
        }

        /// <summary>
        /// Only Pulse actions get a visible pulse color, taken from Color1; every other type reads
        /// as Transparent.
        /// </summary>
        public Brush PulseBrush
        {
            get
            {
                if (_action.Type != ActionEnum.Pulse)
                {
                    return Brushes.Transparent;
                }

                return new SolidColorBrush(_action.Color1);
            }
        }

        public Brush FillBrush
        {
            get
            {
                switch (_action.Type)
                {
                    case ActionEnum.Color:
                        return new SolidColorBrush(_action.Color1);
                    case ActionEnum.Morph:
                        // An angle of 0.0 gives a horizontal gradient that runs from Color1 to
                        // Color2.
                        return new LinearGradientBrush(_action.Color1, _action.Color2, 0.0);
                    // Pulse shares the Transparent default because its color is shown through
                    // PulseBrush instead.
                    case ActionEnum.Pulse:
                    default:
                        return Brushes.Transparent;
                }
            }
        }

        public Brush Color1Brush
        {
            get { return new SolidColorBrush(_action.Color1); }
        }

        public Brush Color2Brush
        {
            get { return new SolidColorBrush(_action.Color2); }
        }

        public int Duration
        {
            // Exposes the action's duration as an int through an explicit cast.
            get { return (int)_action.Duration; }
        }

        public ActionView(Action action)
        {
            _action = action;
            // Without this subscription the view would never learn of edits made directly on the
            // action.
            _action.PropertyChanged += action_PropertyChanged;
        }

        private void action_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwarding under the same name refreshes bindings to Type, Color1, Color2 and
            // Duration, because this view has properties with those names.
            OnPropertyChanged(e.PropertyName);
            // The five flag properties are computed from Type, so they go stale when it changes.
            if (e.PropertyName == "Type")
            {
                OnPropertyChanged("IsMorph");
                OnPropertyChanged("IsPulse");
                OnPropertyChanged("IsColor");
                OnPropertyChanged("IsNormalAction");
                OnPropertyChanged("IsPlayPowerStatus");
            }
            // Every brush reads Color1, Color2 or Type, so a change to any of the three refreshes
            // all four brushes.
            if (e.PropertyName == "Color1" || e.PropertyName == "Color2" || e.PropertyName == "Type")
            {
                OnPropertyChanged("FillBrush");
                OnPropertyChanged("PulseBrush");
                OnPropertyChanged("Color1Brush");
                OnPropertyChanged("Color2Brush");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and raising it would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
