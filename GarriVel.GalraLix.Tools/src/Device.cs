/*
 * Describes a lighting device for lists. Its identity fields are fixed at construction, and
 * ActionsPerZone can be set freely. Thumbnail and PresenceStatus raise change notices, so bound
 * views update when a device's picture or presence changes. The picture constructor chains to the
 * plain one and then stores the thumbnail.
 */
using System.ComponentModel;
using System.Windows.Media;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// A board as the editor lists it: plugged in, kept in the theme, or both.
    /// </summary>
    public class Device : INotifyPropertyChanged
    {
        /// <summary>
        /// Stored as object and cast back on read; every writer shown passes an ImageSource, so the
        /// cast holds.
        /// </summary>
        private object thumbnail;
        private DevicesPresenceStatus presenceStatus;

        public event PropertyChangedEventHandler PropertyChanged;

        public Device(string description, DeviceType deviceType, string pid, string model, string name, int deviceID,
            ImageSource thumbnail, DevicesPresenceStatus presenceStatus)
            : this(description, deviceType, pid, model, name, deviceID, presenceStatus)
        {
            // Written to the field directly after the chained constructor, so no change notice is
            // raised during construction.
            this.thumbnail = thumbnail;
        }

        /// <summary>
        /// A device of the theme file, without a picture.
        /// </summary>
        public Device(string description, DeviceType deviceType, string pid, string model, string name, int deviceID,
            DevicesPresenceStatus presenceStatus)
        {
            Description = description;
            DeviceTypeID = deviceType;
            PID = pid;
            Model = model;
            Name = name;
            DeviceID = deviceID;
            // Set through the field, so constructing a device raises no PresenceStatus notice.
            this.presenceStatus = presenceStatus;
        }

        public string Description { get; private set; }
        public DeviceType DeviceTypeID { get; private set; }
        public string PID { get; private set; }
        public string Model { get; private set; }
        public string Name { get; private set; }
        public int DeviceID { get; private set; }
        /// <summary>
        /// Carries no change notice; Devices fills it from the dataset row and writes it back.
        /// </summary>
        public int ActionsPerZone { get; set; }

        public ImageSource Thumbnail
        {
            get { return (ImageSource)thumbnail; }
            set { thumbnail = value; onPropertyChanged("Thumbnail"); }
        }

        public DevicesPresenceStatus PresenceStatus
        {
            get { return presenceStatus; }
            set { presenceStatus = value; onPropertyChanged("PresenceStatus"); }
        }

        private void onPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
