/*
 * Holds one zone of a visualization: its LED groups, its ordered actions, its loop setting and its
 * flag bits, which the Is…Allowed properties test one bit each. FromRow builds a zone from the
 * theme dataset, and CopyToDataset writes it back as a zone row with its group links and action
 * rows. Clone gives a separate zone for another visualization: it has a new group list and a
 * duplicate of each action, so editing the copy's actions leaves the original's alone. Only the
 * Loop setter raises PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// A zone of a visualization: the LED groups it lights and its action sequence. The zone's
    /// Flags (hexadecimal in the theme) say which edits it allows: 0x0001 no colour actions,
    /// 0x0002 no morphs, 0x0004 no pulses, 0x0008 no adding, 0x0010 no removing, 0x0020 no
    /// changing of actions, 0x0040 loops as soon as it holds actions; the controller reads
    /// 0x4000 (end in black unless looping) and 0x8000 (disabled).
    /// </summary>
    public class Zone : INotifyPropertyChanged
    {
        private const int NoColor = 0x0001;
        private const int NoMorph = 0x0002;
        private const int NoPulse = 0x0004;
        private const int NoAdd = 0x0008;
        private const int NoRemove = 0x0010;
        private const int NoUpdate = 0x0020;
        private const int ForceLoop = 0x0040;

        /// <summary>
        /// Clone and CopyToDataset read this field directly, so neither of them raises
        /// PropertyChanged.
        /// </summary>
        private bool loop;

        public event PropertyChangedEventHandler PropertyChanged;

        public Zone(int id, string name, int flags, bool fixedZone, bool loop)
        {
            ID = id;
            Name = name;
            Flags = flags;
            Fixed = fixedZone;
            this.loop = loop;
            Actions = new Actions();
            Groups = new List<GroupLeds>();
        }

        /// <summary>
        /// The zone's number on its board.
        /// </summary>
        public int ID { get; private set; }

        public string Name { get; private set; }

        public int Flags { get; private set; }

        public bool Fixed { get; private set; }

        public bool Loop
        {
            get { return loop; }
            // The event fires on every set, even when the value does not change.
            set { loop = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Loop")); }
        }

        public Actions Actions { get; private set; }

        public List<GroupLeds> Groups { get; private set; }

        public Action FirstAction
        {
            get { return Actions.Count > 0 ? Actions[0] : null; }
        }

        public Color PrimaryInitialColor
        {
            // A zone without actions reports black, and so does SecondaryInitialColor below.
            get { return FirstAction == null ? Colors.Black : FirstAction.Color1; }
        }

        public Color GetPrimaryInitialColor()
        {
            return PrimaryInitialColor;
        }

        public Color SecondaryInitialColor
        {
            get { return FirstAction == null ? Colors.Black : FirstAction.Color2; }
        }

        public bool IsColorAllowed { get { return (Flags & NoColor) == 0; } }
        public bool IsMorphAllowed { get { return (Flags & NoMorph) == 0; } }
        public bool IsPulseAllowed { get { return (Flags & NoPulse) == 0; } }
        public bool IsAddAllowed { get { return (Flags & NoAdd) == 0; } }
        public bool IsRemoveAllowed { get { return (Flags & NoRemove) == 0; } }
        public bool IsUpdateAllowed { get { return (Flags & NoUpdate) == 0; } }
        /// <summary>
        /// Unlike the No… bits, a set bit here turns the property on, so 0x0041 forbids colour
        /// actions and forces the loop.
        /// </summary>
        public bool ForceLoopIfActionsPresent { get { return (Flags & ForceLoop) != 0; } }

        /// <summary>
        /// A power-status zone plays the AC/battery colours instead of actions of its own.
        /// </summary>
        public bool HasPseudoAction()
        {
            return Actions.Any(action => action.Type == ActionEnum.PlayPowerStatus || action.Type == ActionEnum.PPS_Pulse);
        }

        public List<string> GetGroupNames()
        {
            return Groups.Select(group => group.Name).ToList();
        }

        public Zone Clone()
        {
            var zone = new Zone(ID, Name, Flags, Fixed, loop);
            // The new list gets the same group entries, while each action is duplicated, so the
            // clone's action list can change without touching this zone.
            zone.Groups.AddRange(Groups);
            foreach (var action in Actions)
                zone.Actions.Add(action.Duplicate());
            return zone;
        }

        public static Zone FromRow(ThemeDataset themeDataset, ThemeDataset.ZonesRow row, int tempo)
        {
            // A zone row without a name takes its ID as text, so zone 3 is named "3".
            var zone = new Zone(row.ID, row.IsNameNull() ? row.ID.ToString() : row.Name, Utils.ConvertHexToInt(row.Flags), row.Fixed, row.Loop);
            foreach (var zoneGroup in row.GetZonesGroupsRows())
            {
                var group = new GroupLeds(string.Empty);
                // A group whose load returns false is left out, so the zone can hold fewer groups
                // than it has group rows.
                if (group.LoadFromDataset(themeDataset, zoneGroup.GroupID))
                    zone.Groups.Add(group);
            }
            // Ordering by ActionID keeps the play order whatever order the rows come in, and every
            // action gets the same tempo.
            foreach (var action in row.GetActionsRows().OrderBy(x => x.ActionID))
                zone.Actions.Add(Action.FromRow(action, tempo));
            return zone;
        }

        public void CopyToDataset(ThemeDataset themeDataset, ThemeDataset.VisualizationsRow visualization, int zoneID)
        {
            // zoneID is the row key the caller supplies and is separate from ID, the zone's number
            // on the board; Flags goes back as uppercase hex, so 65 is stored as "41".
            var row = themeDataset.Zones.AddZonesRow(zoneID, visualization, ID, Name, Flags.ToString("X"), Fixed, loop);
            foreach (var group in Groups)
                themeDataset.ZonesGroups.AddZonesGroupsRow(row, themeDataset.Groups.FindByGroupID(group.GroupID));
            foreach (var action in Actions)
            {
                var actionRow = themeDataset.Actions.NewActionsRow();
                // The action row is linked to its zone row before CopyToRow fills it and before it
                // is added to the table.
                actionRow.ZonesRow = row;
                action.CopyToRow(actionRow);
                themeDataset.Actions.AddActionsRow(actionRow);
            }
        }
    }
}
