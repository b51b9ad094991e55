/*
 * Draws a device model's lighting groups on a canvas and shows zone assignments on it. InitModel
 * loads the model onto the canvas and reads four embedded XML resources that map group IDs to
 * named LED paths, callout paths, hotspot labels and mask elements. InitData attaches a zone
 * collection and repaints. Each zone's groups are coloured with the zone's initial primary colour,
 * and its hotspot labels show its name in upper case; groups that no zone uses are hidden. Clicks
 * on canvas paths, labels or masks are traced back to their group and raised through GroupClicked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using GarriVel.GalraLix.Tools;
using GarriVel.Tools;
using System.Collections.Specialized;
using System.Windows.Media.Effects;
using GarriVel.GalraLix.Editor.Properties;
using System.IO;
using GarriVel.GalraLix.ModelResources;
using System.Reflection;
using Path = System.Windows.Shapes.Path;


namespace GarriVel.GalraLix.Editor
{

    /// <summary>
    /// Interaction logic for ZoneLedsMapControl.xaml
    /// </summary>
    public partial class ZoneLedMapControl : UserControl
    { 
        #region Events Declarations
        
        /// <summary>
        /// Raised with the group ID of a clicked element. A click on an element outside every
        /// loaded group raises nothing.
        /// </summary>
        public event GroupClickedEventHandler GroupClicked;

        #endregion

        #region Private Data & Constructor

        /// <summary>
        /// LED paths per group. Its group order defines _allGroups, and findGroupFromPath searches
        /// it front to back.
        /// </summary>
        private GroupPathsCollection _leds = new GroupPathsCollection();
        /// <summary>
        /// Callout paths per group. They are shown and hidden with their LEDs but never recoloured.
        /// </summary>
        private GroupPathsCollection _callouts = new GroupPathsCollection();
        /// <summary>
        /// Labels per group that display the owning zone's name.
        /// </summary>
        private GroupHotSpotsCollection _hotspots = new GroupHotSpotsCollection();
        /// <summary>
        /// Clickable mask elements per group. They are shown and hidden with their LEDs.
        /// </summary>
        private GroupMasksCollection _masks = new GroupMasksCollection();

        /// <summary>
        /// Every group ID from the LED list, rebuilt by setInitialGroups. While it is null,
        /// hidePathsHotSpotsAndMasksIfNeeded hides nothing.
        /// </summary>
        private List<string> _allGroups;
        /// <summary>
        /// While this is null, painting, hiding and selection return early.
        /// </summary>
        private Zones        _zones;

        /// <summary>
        /// Label foreground used for unselected zones. emptyHotSpots also restores it.
        /// </summary>
        private readonly Brush  _normalBrush      = new SolidColorBrush(Color.FromArgb(255, 200, 200, 200));

        private readonly Brush  _selectedBrush      = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Glow colour for the labels of selected zones in SelectZone.
        /// </summary>
        private readonly Color  _selectedColorEffect    = Color.FromArgb(255, 46, 184, 255);

        /// <summary>
        /// The click events are subscribed once here. The handlers read the current collections, so
        /// they keep working after InitModel replaces them.
        /// </summary>
        public ZoneLedMapControl()
        {
            InitializeComponent();

            modelCanvas.PathClicked  += modelCanvas_PathClicked;
            modelCanvas.LabelClicked += modelCanvas_LabelClicked;
            modelCanvas.MaskClicked  += modelCanvas_MaskClicked;
        }

        /// <summary>
        /// Rebuilds the group list from the LEDs, makes every element visible, then hides the
        /// groups no zone uses. With no LEDs loaded it returns at once and changes nothing.
        /// </summary>
        private void setInitialGroups()
        {
            if (_leds == null || _leds.Count == 0) return;
            _allGroups = new List<string>();
            foreach (GroupPathsPair path in _leds)
            {
                _allGroups.Add(path.GroupName);
            }
            restorePathsHotSpotsAndMasks();
            hidePathsHotSpotsAndMasksIfNeeded();
        }

        /// <summary>
        /// Asking for the model already on the canvas skips the XML reading and only refreshes
        /// visibility. Otherwise it returns what InitCanvas reports, and nothing is loaded when
        /// that is false.
        /// </summary>
        public bool InitModel(string model)
        {
            if (model == modelCanvas.Model)
            {
                setInitialGroups();
                return true;
            }

            _leds    = new GroupPathsCollection();             //reset all values
            _hotspots = new GroupHotSpotsCollection();
            _masks    = new GroupMasksCollection(); 
            // With zones cleared, a freshly loaded model shows every group until InitData supplies
            // zones.
            _zones    = null;

            bool ret = modelCanvas.InitCanvas(model);
            if (ret)
            {                              
                // The loaders resolve shapes by name on the canvas, so they must run after
                // InitCanvas. setInitialGroups needs the group names from loadLedsList.
                loadLedsList();
                loadHotSpotsList();
                loadMaskList();
                loadCalloutsList();
                setInitialGroups();
            }

            return ret;
        }

        /// <summary>
        /// Subscribing lets any change to the zone collection repaint the map through
        /// ResetZoneGroups.
        /// </summary>
        public void InitData(Zones zones)
        {
            _zones = zones;
            if (_zones != null)
            {
                _zones.CollectionChanged += zones_CollectionChanged;
            }

            // Colours and labels are redone before visibility. With null zones, every LED turns
            // black, labels are blanked and every group stays visible.
            ResetZoneGroups();
            setInitialGroups();
        }
 
        #endregion

        #region Private Functions

        /// <remarks>
        /// We don't call ResetZoneGroup, instead we restore the path, hotspot, and mask to the initial state
        /// </remarks>
        private void restorePathsHotSpotsAndMasks()
        {
            // Every LED, callout, hotspot and mask is shown again here, so groups hidden for an
            // earlier zone set come back before the current zones decide what to hide.
            foreach (GroupPathsPair pair in _leds)
            {
                foreach (Path path in pair.Paths)
                {
                    path.Visibility = Visibility.Visible;
                }
            }

            foreach (GroupPathsPair pair in _callouts)
            {
                foreach (Path path in pair.Paths)
                {
                    path.Visibility = Visibility.Visible;
                }
            }

            foreach (GroupHotSpotPair pair in _hotspots)
            {
                foreach (Label hotS in pair.HotSpots)
                {
                    hotS.Visibility = Visibility.Visible;
                }
            }

            foreach (GroupMaskPair pair in _masks)
            {
                foreach (FrameworkElement mask in pair.Masks)
                {
                    mask.Visibility = Visibility.Visible;
                }
            }
        }

        private void hidePathsHotSpotsAndMasksIfNeeded()
        {
            if (_zones == null || _allGroups == null) return;

            // Starts from all group names and drops each one that any zone uses; whatever is left
            // gets hidden. For example, groups A, B and C with zones using A and C leaves only B
            // hidden.
            List<string> hiddenGroups = new List<string>(_allGroups);
            foreach (Zone zone in _zones)
            {
                List<string> groups = zone.GetGroupNames();
                // A zone with no groups keeps nothing visible.
                if (groups == null || groups.Count == 0)
                    continue;

                foreach (string name in groups)
                {
                    // A group shared by several zones is removed the first time; later zones no
                    // longer find it in the list.
                    if (hiddenGroups.Contains(name))
                        hiddenGroups.Remove(name);
                }
            }

            foreach (string name in hiddenGroups)
            {
                // _leds is indexed without a check because every name in _allGroups came from it.
                // The other three collections may lack a group, which is why they are checked for
                // null.
                foreach (Path path in _leds[name].Paths)
                {
                    path.Visibility = Visibility.Hidden;
                }

                if (_callouts[name] != null)
                    foreach (Path path in _callouts[name].Paths)
                    {
                        path.Visibility = Visibility.Hidden;
                    }

                if (_hotspots[name] != null)
                    foreach (Label hotS in _hotspots[name].HotSpots)
                    {
                        hotS.Visibility = Visibility.Hidden;
                    }

                if (_masks[name] != null)
                    foreach (FrameworkElement mask in _masks[name].Masks)
                    {
                        mask.Visibility = Visibility.Hidden;
                    }
            }
        }

        /// <summary>
        /// Colours each zone's groups with its primary initial colour and writes its name into
        /// those groups' labels. Passing a null brush keeps each label's foreground, and the null
        /// effect removes any glow.
        /// </summary>
        private void paintZones()
        {
            if (_zones == null)
                return;

            foreach (Zone z in _zones)
            {
                List<string> groups = z.GetGroupNames();
                // A zone with null groups is skipped, and the remaining zones are still painted.
                if (groups == null) continue;
                
                Color primaryInitialColor = z.GetPrimaryInitialColor();
                paintGroupList(groups, primaryInitialColor);
                setHotSpotList(groups, z.Name, null, null);
            }
        }

        /// <summary>
        /// Recolours one zone. The group list comes from the given visualization rather than from
        /// the zone itself, and labels are left alone. It returns silently when no zones are set,
        /// the name matches no zone, or the visualization gives no groups.
        /// </summary>
        public void PaintZone(Visualization currentVisualization,
                              string zoneName, Color newColor)
        {
            if (_zones == null)
                return;

            Zone zone = _zones[zoneName];
            if (zone == null) return;

            List<string> groups = currentVisualization.GetGroupFromZone(zoneName);
            if (groups == null)
                return;

            paintGroupList(groups, newColor);
        }

        private void paintGroupList(List<string> groups, Color color)
        {
            foreach (string groupName in groups)
            {
                paintGroup(groupName, color);
            }
        }

        //load all led markup
        private void loadLedsList()
        {
            try
            {
                _leds.Clear();
                string resource = String.Format("GarriVel.GalraLix.ModelResources.{0}.LedsStructure.xml", modelCanvas.Model);
                Stream xmlStream = Assembly.Load(ApplicationSettings.DllResourceFileName).GetManifestResourceStream(resource);
                // When the model has no LED resource, the LED list stays empty.
                if (xmlStream == null)
                    return;

                XmlTextReader xmlReader = new XmlTextReader(xmlStream);
                // With a null resolver, the reader resolves no external entities or DTDs.
                xmlReader.XmlResolver = null;
                _leds = new GroupPathsCollection();
                string ledText = Properties.Resources.FixedZoneTooltip;
                // Within each Led element the attributes are read in order. GroupID creates or
                // selects the group, and Path must come after it, because that path is added to
                // the group just named. The path is looked up by name on the canvas and given the
                // fixed-zone tooltip.
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Led" && xmlReader.HasAttributes)
                    {
                        string groupID = "";
                        while (xmlReader.MoveToNextAttribute())
                        {
                            switch (xmlReader.Name)
                            {
                                case "GroupID":
                                    groupID = xmlReader.Value;
                                    if (_leds[groupID] == null)
                                        _leds.Add(new GroupPathsPair(groupID));

                                    break;
                                case "Path":
                                    string pathName = xmlReader.Value;
                                    Path ledPath = (Path)modelCanvas.GetRealCanvas().FindName(pathName);
                                    ledPath.ToolTip = ledText;
                                    _leds[groupID].Paths.Add(ledPath);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a name missing from the canvas or a Path before its
                // GroupID, is shown in a message box. Groups read before the failure stay loaded.
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same scheme as loadLedsList, for HotSpots elements whose Label attributes
        /// name canvas labels that get the fixed-zone tooltip.
        /// </summary>
        private void loadHotSpotsList()
        {
            try
            {
                _hotspots.Clear();
                string resource = String.Format("GarriVel.GalraLix.ModelResources.{0}.HotSpotStructure.xml", modelCanvas.Model);
                Stream xmlStream = Assembly.Load(ApplicationSettings.DllResourceFileName).GetManifestResourceStream(resource);
                if (xmlStream == null)
                    return;

                XmlTextReader xmlReader = new XmlTextReader(xmlStream);
                xmlReader.XmlResolver = null;
                _hotspots = new GroupHotSpotsCollection();
                string ledText = Properties.Resources.FixedZoneTooltip;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "HotSpots" && xmlReader.HasAttributes)
                    {
                        string groupID = "";
                        while (xmlReader.MoveToNextAttribute())
                        {
                            switch (xmlReader.Name)
                            {
                                case "GroupID":
                                    groupID = xmlReader.Value;
                                    if (_hotspots[groupID] == null)
                                        _hotspots.Add(new GroupHotSpotPair(groupID));

                                    break;
                                case "Label":
                                    string labelName = xmlReader.Value;
                                    Label hotSpot = (Label) modelCanvas.GetRealCanvas().FindName(labelName);
                                    hotSpot.ToolTip = ledText;
                                    _hotspots[groupID].HotSpots.Add(hotSpot);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same scheme as loadLedsList, for Mask elements whose Mask attributes name
        /// any framework element on the canvas, each given the fixed-zone tooltip.
        /// </summary>
        private void loadMaskList()
        {
            try
            {
                _masks.Clear();
                string resource = String.Format("GarriVel.GalraLix.ModelResources.{0}.MaskStructure.xml", modelCanvas.Model);
                Stream xmlStream = Assembly.Load(ApplicationSettings.DllResourceFileName).GetManifestResourceStream(resource);
                if (xmlStream == null)
                    return;

                XmlTextReader xmlReader = new XmlTextReader(xmlStream);
                xmlReader.XmlResolver = null;
                _masks = new GroupMasksCollection();
                string maskText = Properties.Resources.FixedZoneTooltip;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Mask" && xmlReader.HasAttributes)
                    {
                        string groupID = "";
                        while (xmlReader.MoveToNextAttribute())
                        {
                            switch (xmlReader.Name)
                            {
                                case "GroupID":
                                    groupID = xmlReader.Value;
                                    if (_masks[groupID] == null)
                                        _masks.Add(new GroupMaskPair(groupID));

                                    break;
                                case "Mask":
                                    string maskName = xmlReader.Value;
                                    FrameworkElement mask = (FrameworkElement) modelCanvas.GetRealCanvas().FindName(maskName);
                                    mask.ToolTip = maskText;
                                    _masks[groupID].Masks.Add(mask);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same scheme as loadLedsList, for CallOut elements with Path attributes.
        /// Callout paths get no tooltip.
        /// </summary>
        private void loadCalloutsList()
        {
            try
            {
                _callouts.Clear();
                string resource = String.Format("GarriVel.GalraLix.ModelResources.{0}.CallOutsStructure.xml", modelCanvas.Model);
                Stream xmlStream = Assembly.Load(ApplicationSettings.DllResourceFileName).GetManifestResourceStream(resource);
                if (xmlStream == null)
                    return;

                XmlTextReader xmlReader = new XmlTextReader(xmlStream);
                xmlReader.XmlResolver = null;
                _callouts = new GroupPathsCollection();
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "CallOut" && xmlReader.HasAttributes)
                    {
                        string groupID = "";
                        while (xmlReader.MoveToNextAttribute())
                        {
                            switch (xmlReader.Name)
                            {
                                case "GroupID":
                                    groupID = xmlReader.Value;
                                    if (_callouts[groupID] == null)
                                        _callouts.Add(new GroupPathsPair(groupID));

                                    break;
                                case "Path":
                                    string pathName = xmlReader.Value;
                                    Path calloutPath = (Path) modelCanvas.GetRealCanvas().FindName(pathName);
                                    _callouts[groupID].Paths.Add(calloutPath);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), ex.ToString());
            }
        }

        //paint one led list
        private void paintGroup(string groupName, Color newColor)
        {
            // Group names without LEDs are ignored.
            if (_leds[groupName] == null)
                return;

            foreach (Path ledPath in _leds[groupName].Paths)
            {
                // The existing fill and stroke brushes are changed in place rather than replaced,
                // so any other element holding the same brush object changes with them.
                if (ledPath.Fill != null) setColorBrush(ledPath.Fill, newColor);
                if (ledPath.Stroke != null) setColorBrush(ledPath.Stroke, newColor);
            }
        }

        //set a hot spot list content to zone name
        private void setHotSpotList(List<string> groups, string zoneName, Brush brush, BitmapEffect effect)
        {
            // Groups without hotspots are skipped. A null brush keeps each label's current
            // foreground, but the effect is always assigned, so a null effect removes the glow.
            foreach (string groupName in groups)
            {
                if (_hotspots[groupName] == null)
                    continue;

                foreach (Label label in _hotspots[groupName].HotSpots)
                {
                    label.Content = zoneName.ToUpper();
                    if (brush != null) label.Foreground = brush;
                    label.BitmapEffect = effect;
                }
            }
        }

        //paint all leds to black
        private void turnOffLeds()
        {
            // Only LED paths turn black; callouts keep their colours.
            foreach (GroupPathsPair pair in _leds)
            {
                foreach (Path path in pair.Paths)
                {
                    if (path.Fill != null) setColorBrush(path.Fill, Colors.Black);
                    if (path.Stroke != null) setColorBrush(path.Stroke, Colors.Black);
                }
            }
        }

        private void setColorBrush(Brush originalBrush, Color color)
        {
            if (originalBrush is GradientBrush) //some paths have gradients and therefore cannot just assign a color
            {
                GradientBrush brush = originalBrush as GradientBrush;
                for (int i = 0; i < brush.GradientStops.Count; i++)
                {
                    // Each stop keeps its own alpha and takes the new red, green and blue, so the
                    // gradient's transparency pattern survives. For example, a stop of #80FF0000
                    // given #FF00FF00 becomes #8000FF00.
                    brush.GradientStops[i].Color = Color.FromArgb(brush.GradientStops[i].Color.A, color.R, color.G, color.B);
                }
            }
            else
            {
                // Any brush that is not a gradient is treated as a SolidColorBrush, and its alpha
                // is kept in the same way.
                var solidColorBrush = originalBrush as SolidColorBrush;
                solidColorBrush.Color = Color.FromArgb(solidColorBrush.Color.A, color.R, color.G, color.B);
            }
        }

        //reset hot spot content and their foregrounds
        private void emptyHotSpots()
        {
            // Blanks every label and gives it the normal brush, so only the zones that paintZones
            // runs over get their names back.
            foreach (GroupHotSpotPair pair in _hotspots)
            {
                foreach (Label label in pair.HotSpots)
                {
                    label.Content = "";
                    label.Foreground = _normalBrush;
                }
            }
        }

        #endregion

        #region View To ViewModel Functions Implementation

        //reset all zones colors so that we can recolor them from a new visualization selection
        public void ResetZoneGroups()
        {
            // The order matters: everything is blackened and blanked first, and then paintZones
            // recolours and relabels only the groups that zones use. Unassigned groups stay black
            // with empty labels.
            turnOffLeds();
            emptyHotSpots();
            if (_zones != null) paintZones();
        }

        #endregion

        #region Callback Functions Implementation

        private string findGroupFromPath(Path path)
        {
            if (_leds == null)
                return null;

            string groupName = null;
            // Stops at the first group containing the path and returns null when none does. A path
            // listed under two groups resolves to the earlier one.
            for (int i = 0; i < _leds.Count && groupName == null; i++)
            { 
                if (_leds[i].Paths.Contains(path))
                    groupName = _leds[i].GroupName;
            }

            return groupName;
        }

        private string findGroupFromLabel(Label label)
        {
            if (_hotspots == null)
                return null;

            string groupName = null;
            // Works like findGroupFromPath, but over hotspot labels.
            for (int i = 0; i < _hotspots.Count && groupName == null; i++)
            { 
                if (_hotspots[i].HotSpots.Contains(label))
                    groupName = _hotspots[i].GroupName;
            }

            return groupName;
        }

        private string findGroupFromMask(FrameworkElement mask)
        {
            if (_masks == null)
                return null;

            string groupName = null;
            // Works like findGroupFromPath, but over mask elements.
            for (int i = 0; i < _masks.Count && groupName == null; i++)
            { 
                if (_masks[i].Masks.Contains(mask))
                    groupName = _masks[i].GroupName;
            }

            return groupName;
        }

        private void onGroupClicked(string groupID)
        {
            // Raises the event only when something has subscribed.
            if (GroupClicked != null)
                GroupClicked(groupID);
        }

        /// <summary>
        /// Gives the labels of zones named in zoneNames white text and a blue glow of size 6 at
        /// opacity 0.8. All other zones' labels get the normal brush and no glow. Every label's
        /// text is also rewritten with its zone's upper-case name.
        /// </summary>
        public void SelectZone(List<string> zoneNames)
        {
            if (_zones == null)
                return;

            foreach (Zone zone in _zones)
            {
                List<string> groups = zone.GetGroupNames();
                if (groups == null) return;

                OuterGlowBitmapEffect effect = null;

                Brush brush;
                if (zoneNames.Contains(zone.Name)) 
                {
                    brush = _selectedBrush;
                    // Each selected zone gets its own new glow effect object.
                    effect = new OuterGlowBitmapEffect { GlowColor = _selectedColorEffect, GlowSize = 6, Opacity = 0.8 };
                }
                else 
                    brush = _normalBrush;

                setHotSpotList(groups, zone.Name, brush, effect);
            }
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Any change to the zone collection redoes colours and labels. Group visibility is not
        /// recomputed here.
        /// </summary>
        private void zones_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResetZoneGroups();
        }

        #endregion

        #region ModelCanvas      

        /// <summary>
        /// Each canvas click handler maps the clicked element to its group and raises GroupClicked.
        /// Elements that belong to no group are ignored.
        /// </summary>
        void modelCanvas_PathClicked(System.Windows.Shapes.Path path)
        {
            string group = findGroupFromPath(path);

            if (group == null)
                return;

            onGroupClicked(group);
        }

        void modelCanvas_LabelClicked(System.Windows.Controls.Label label)
        {
            string group = findGroupFromLabel(label);

            if (group == null)
                return;

            onGroupClicked(group);
        }

        void modelCanvas_MaskClicked(FrameworkElement mask)
        {
            string group = findGroupFromMask(mask);

            if (group == null)
                return;

            onGroupClicked(group);
        }
  
        #endregion
  }
}
