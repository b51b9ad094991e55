using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using GarriVel.Tools;
using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.Tools.Classes;
using Action = GarriVel.GalraLix.Tools.Action;

namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Interaction logic for ZonesActionsControl.xaml
	/// </summary>
	public partial class ZonesActionsControl : UserControl
	{
		// Zone to show.
		private Zones _zones = null;
		/// <summary>
		/// This is the zone whose button was last checked, not necessarily
		/// listboxZones.SelectedItem.
		/// </summary>
		public Zone SelectedZone { get { return _lastZone; } }

		// The ZonesScrollviewer Reference
		private ScrollViewer _zonesScrollViewer = null;
		// Actions Scrollviwer reference.
		private ScrollViewer _actionsScrollViewer = null;

		// For ScrollBars:
		private bool _scrolling = false;
		// Last Zone Button selected
		private RadioButton _lastZoneChecked = null;
		// Last Action button selected
		private RadioButton _lastActionChecked = null;
		// Last Zone/Actions List selected (Zone data)
		private Zone _lastZone = null;
		// For new Actions
		private bool _addingAction = false;
		private int _temporalIndexAction = -1;
		private int themeTempo;
		private ListBox _temporalHorizontalActions = null;

		public bool needSetMinWidth { get { return _needSetMinWidth; } }
		private bool _needSetMinWidth = true; // force minwith calculation

		// ActionControl to edit individual actions.
		public ActionColorPickerControl actionControl = null;

		public ActionColorPickerControl ActionControl
		{
			get
			{
				return actionControl;
			}
			set
			{
				actionControl = value;
				// This subscription is what ends the wait loop in GetActionData. It must be set
				// before AddAction or a double-click edit runs.
				actionControl.ButtonPressed += new ButtonPressedEventHandler(actionControl_ButtonPressed);
			}
		}

		// Permissions and policies
		public bool AllowAddActions = false;
		public bool AllowDeleteActions = false;

		private ChangesStatus changesWereAccepted = ChangesStatus.NoSelectionOrClosed;
		private ClipboardHelper clipboardHelper = null;

		#region event ZoneColorChanged
		public event ZoneColorChangedEventHandler ZoneColorChanged;
		private void onZoneColorChanged(string zoneName, Color newColor)
		{
			if (ZoneColorChanged != null)
				ZoneColorChanged(zoneName, newColor);
		}
		#endregion

		#region event ZoneNameChanged
		public event ZoneNameChangedEventHandler ZoneNameChanged;
		#endregion

		#region event SelectedZoneChanged
		public event SelectedZoneChangedEventHandler SelectedZoneChanged;
		private void onSelectedZoneChanged(string zoneName)
		{
			if (SelectedZoneChanged != null)
				SelectedZoneChanged(zoneName);
		}
		#endregion

		#region event SelectedZoneActionsChanged
		public event SelectedZoneActionsChangedEventHandler SelectedZoneActionsChanged;
		private void onSelectedZoneActionsChanged(string zoneName)
		{
			if (SelectedZoneActionsChanged != null)
				SelectedZoneActionsChanged(zoneName);
		}
		#endregion

		#region event EnabledStateChangeRequested
		public event EnabledStateChangeRequestedEventHandler EnabledStateChangeRequested;
		private void onEnabledStateChangeRequested(bool enabled)
		{
			if (EnabledStateChangeRequested != null)
				EnabledStateChangeRequested(enabled);
		}
		#endregion

		#region UITextVisibility dependency property
		private static readonly DependencyProperty UITextVisibilityProperty =
			DependencyProperty.Register("UITextVisibility", typeof(Visibility), typeof(ZonesActionsControl));
		public Visibility UITextVisibility
		{
			get { return (Visibility)GetValue(UITextVisibilityProperty); }
			set { SetValue(UITextVisibilityProperty, value); }
		}
		#endregion

		#region event PPSColorsChanged
		public event PPSColorsChangedEventHandler PPSColorsChanged;
		private void onPPSColorsChanged(Color color1, Color color2)
		{
			if (PPSColorsChanged != null)
				PPSColorsChanged(color1, color2);
		}
		#endregion

		public ZonesActionsControl()
		{
			this.InitializeComponent();
			initEventForContainersGenerators();
			// initialize clipboard commands
			initClipboardAndCommands();
		}

		#region delegates for event handling: GotFocus,  SelectionChanged, etc.
		// delegate for ScrollChanged event of both ZonesScrollViewer and ActionsScrollViewer
		private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Minimum widths are retried on every scroll change until SetMinWidth reports that
			// every row had a container.
			_needSetMinWidth = SetMinWidth();

			// vertical only... make sure it's verticane event not a resize event
			if (e.ExtentHeight != 0)
				ProcessVerticalListsScrollChange(sender as ScrollViewer, e.VerticalOffset);
		}
		// delegate for RadioButton GotFocus event used to track Zone selection changes
		private void ZoneButton_GotFocus(object sender, RoutedEventArgs e)
		{
			ProcessZoneButtonFocus(sender as RadioButton);
		}
		// delegate for ZoneListBox SelctionChanged event used to track Zone selection changes
		private void listboxZones_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SelectZone(listboxZones.SelectedIndex);
		}
		// delegate for StatusChanged event of listboxZones ItemsContainerGenerator 
		public void ZonesItemContainerGenerator_StatusChanged(object sender, EventArgs e)
		{
			ItemContainerGenerator generator = sender as ItemContainerGenerator;

			if (generator != null && (generator.Status == GeneratorStatus.ContainersGenerated))
			{
				// if the scolling vertically 
				if (!_scrolling)
				{
					SelectZone(listboxZones.SelectedIndex);
				}
				else
				{
					_scrolling = false;
				}
			}
		}
		// delegate for StatusChanged event of listboxActions ItemsContainerGenerator 
		public void ActionsItemsContainerGenerator_StatusChanged(object sender, EventArgs e)
		{
			ItemContainerGenerator generator = sender as ItemContainerGenerator;

			if (generator != null && (generator.Status == GeneratorStatus.ContainersGenerated))
			{
				if (_lastActionChecked == null) // check flag that tell us it has been selected.
				{
					// If no step is checked yet, the first step of the selected zone's row is
					// selected once its containers exist.
					ListBoxItem listBoxItemZone = listboxActions.ItemContainerGenerator.ContainerFromIndex(listboxZones.SelectedIndex) as ListBoxItem;
					ListBox listHorizontalActions = (ListBox)Utils.GetDescendantByName(listBoxItemZone, "ListBoxHorizontalActions");
					if (listHorizontalActions != null)
					{
						SelectAction(listHorizontalActions, 0);
					}
				}
			}
		}
		// delegate for StatusChanged event of ListBoxHorizontalActions ItemsContainerGenerator 
		public void ListHorizontalItemContainerGenerator_StatusChanged(object sender, EventArgs e)
		{
			ItemContainerGenerator generator = sender as ItemContainerGenerator;

			if (generator != null && (generator.Status == GeneratorStatus.ContainersGenerated))
			{
				// This runs at most once per add. It consumes the pending row and index and clears
				// _addingAction.
				if(_addingAction)
				{
					SelectAction(_temporalHorizontalActions, _temporalIndexAction);
					_temporalHorizontalActions = null;
					_temporalIndexAction = -1;
					_addingAction = false;
				}
			}
		}
		// delegate for RadioButton GotFocus event used to track Action selection changes
		private void ActionButton_GotFocus(object sender, RoutedEventArgs e)
		{
			ProcessActionButtonFocus(sender as RadioButton);
		}
		// delegate for SelectionChanged event of ListBoxHorizontalActions
		private void ListBoxHorizontalActions_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ProcessListBoxHorizontalActionsSelectionChanged(sender as ListBox);
		}
		// delegate for MouseDoubleClick event of RadioButton Action
		private void ActionButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ProcessActionButtonDoubleClick();
		}
		// delegate for checkBoxLoop checked/unchecked event.
		private void checkBoxLoop_Checked(object sender, RoutedEventArgs e)
		{
			ProcessCheckBoxLoopChecked(sender as CheckBox);
		}
		private void checkBoxLoop_Unchecked(object sender, RoutedEventArgs e)
		{
			ProcessCheckBoxLoopChecked(sender as CheckBox);
		}
		private void actionControl_ButtonPressed(bool accepted)
		{
			changesWereAccepted = accepted ? ChangesStatus.Accepted : ChangesStatus.Rejected;
		}

		private void OnExecutedCut(object sender, ExecutedRoutedEventArgs e)
		{
			copyAction();
			this.DeleteAction(false);
		}
		private void OnCanExecuteCut(object sender, CanExecuteRoutedEventArgs e)
		{
			canExecuteCut(e);
		}
		private void OnExecutedCopy(object sender, ExecutedRoutedEventArgs e)
		{
			copyAction();
		}
		private void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
		{
			canExecuteCopy(e);
		}

		private void OnExecutedPaste(object sender, ExecutedRoutedEventArgs e)
		{
			pasteAction();
		}

		private void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
		{
			canExecutePaste(e);
		}
		private void initClipboardAndCommands()
		{
			clipboardHelper = new ClipboardHelperClass();

			// Register the ExecutedRoutedEventHandler. Attaching the Handler in the binding
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, OnExecutedCut, OnCanExecuteCut));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnExecutedCopy, OnCanExecuteCopy));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnExecutedPaste, OnCanExecutePaste));
		}

		private void initEventForContainersGenerators()
		{
			// Handle StatusChanged of listboxZones ItemContainerGenerator, to ensure that zones containers has been generated
			listboxZones.ItemContainerGenerator.StatusChanged += new EventHandler(ZonesItemContainerGenerator_StatusChanged);
			// Ensure the first GalraLix item is selected after its ActionHorizonalListBox has been generated.
			listboxActions.ItemContainerGenerator.StatusChanged += new EventHandler(ActionsItemsContainerGenerator_StatusChanged);
		}

		#endregion

		#region SetMinWidth and ClearMinWidth methods used to set the minWith property of list box items
		/// <summary>
		/// All step rows get the width of the widest one so they line up; widths 120, 80 and 200
		/// give every row MinWidth 200. It returns true while any container is missing or every
		/// width is still 0, so the caller keeps retrying on later scroll events.
		/// </summary>
		private bool SetMinWidth()
		{
			bool allNotSet = false;

			if (listboxActions == null) // if list box is null!!!. Force exit in order to try later.
				return true;
				
			double maxWidth = 0;
			ListBoxItem listBoxItemZone;
			// set the max width
			foreach (Zone zone in listboxActions.Items)
			{
				listBoxItemZone = listboxActions.ItemContainerGenerator.ContainerFromItem(zone) as ListBoxItem;
				if (listBoxItemZone != null)
				{
					maxWidth = Math.Max(maxWidth, listBoxItemZone.ActualWidth);
				}
				else
				{
					allNotSet = true;
				}
			}
			if (maxWidth == 0)
				allNotSet = true;

			// set all listbox to same width
			ListBoxItem listBoxItemZone2;
			foreach (Zone zone in listboxActions.Items)
			{
				listBoxItemZone2 = listboxActions.ItemContainerGenerator.ContainerFromItem(zone) as ListBoxItem;
				if (listBoxItemZone2 != null)
				{
					listBoxItemZone2.MinWidth = maxWidth;
				}
			}
			return allNotSet;
		}
		private void ClearMinWidth()
		{
			if (listboxActions == null) // if list box is null!!!. return
				return;

			ListBoxItem listBoxItemZone;
			foreach (Zone zone in listboxActions.Items)
			{
				listBoxItemZone = listboxActions.ItemContainerGenerator.ContainerFromItem(zone) as ListBoxItem;
				if (listBoxItemZone != null)
				{
					listBoxItemZone.MinWidth = 0;
				}
			}
		}
		#endregion

		#region Methods related to Zones (ZonesListBox) and Actions (ListBoxHorizontalActions)
		// Clear the control to have new Zones
		public void ClearData()
		{
			_zones = null;
			_zonesScrollViewer = null;
			_actionsScrollViewer = null;
			_scrolling = false;

			_lastZoneChecked = null;
			_lastActionChecked = null;
			_lastZone = null;
			_addingAction = false;
			_temporalHorizontalActions = null;
			_temporalIndexAction = -1;
			this.DataContext = null;
			themeTempo = 0;
		}
		// for new Zones (Begin of user initialization)
		public void InitData(Zones zones, int tempo)
		{
			ClearData();
			themeTempo = tempo;

			// The sorted list is a new Zones that holds the same Zone objects and forwards
			// DataModified to the caller's handler.
			_zones = GetSortedZones(zones);

			this.DataContext = _zones;
			SetScrollViewers();
			// The scroll reset and the selection of the first zone happen only when zones were
			// given.
			if (zones != null)
			{
				_zonesScrollViewer.ScrollToHome();
				listboxZones.SelectedIndex = 0;
			}
		}
		private Zones GetSortedZones(Zones zones)
		{
			if (zones == null)
				return null;

			Zones sortedZones = new Zones();
			// build zones list of actions to show
			foreach (Zone zone in zones.GetSortedZonesByZoneID())
			{
					sortedZones.Add(zone);
			}
			sortedZones.DataModified += zones.GetDataModifiedHandler();
			return sortedZones;
		}
		private void SetScrollViewers()
		{
			_zonesScrollViewer = (ScrollViewer)Utils.GetDescendantByName(listboxZones, "scrollViewerZones");
			_actionsScrollViewer = (ScrollViewer)Utils.GetDescendantByName(listboxActions, "scrollViewerActions");
		}
		#endregion

		#region delegates methods for Zone and Action selection with focus
		private void ProcessZoneButtonFocus(RadioButton button)
		{
			if (button != null)
			{
				Zone zone = button.DataContext as Zone;
				if (zone != null)
				{
					listboxZones.SelectedItem = zone;
				}
			}
		}

		// Process the two listBox scrolling in order to move the other to the same offset The scrolling handled is only vertical.
		// The scroll of one is the reflect in the other
		private void ProcessVerticalListsScrollChange(ScrollViewer scrollViewer, double verticalOffset)
		{
			if (scrollViewer == null || _zones == null)
				return;

			// Equal offsets mean the other list has already followed. Returning here stops the two
			// ScrollChanged handlers from bouncing off each other.
			if (_actionsScrollViewer.VerticalOffset == _zonesScrollViewer.VerticalOffset)
				return;

			// This tells the zones generator handler that the next ContainersGenerated comes from
			// scrolling, so it does not reselect the zone. The flag is consumed once.
			_scrolling = true;

			// The names are the ScrollViewer names in the list templates.
			if (scrollViewer.Name == "scrollViewerZones")
				_actionsScrollViewer.ScrollToVerticalOffset(verticalOffset);
			else
				_zonesScrollViewer.ScrollToVerticalOffset(verticalOffset);
		}

		private void SetFocusToZoneControl(ListBoxItem item)
		{
			if (item == null)
				return;

			RadioButton button = (RadioButton)Utils.GetDescendantByName(item, "ZoneButton");
			if (button != null)
			{
				if (_lastZoneChecked != null)
				{
					_lastZoneChecked.IsChecked = false;
				}
				// set the zone Button to checked and bring this zone into view
				// order is important!!! to be sure OnSelected method is called
				if (button.IsChecked == null || !button.IsChecked.Value)
				{
					// Checking must come before _lastZone is updated below. The comparison needs
					// the previous zone to decide whether to select step 0.
					button.IsChecked = true;
					//if the zone was changed with SelectZone middle-mouse-button, ActionSelected not called, then we need call it!
					if (_lastZone != button.DataContext as Zone)
						SelectAction(0);
				}

				_lastZoneChecked = button;
				_lastZone = _lastZoneChecked.DataContext as Zone;
			}
		}

		// Make the focus on the selectedIndex of the horizontal list (Zone Actions List Box)
		private void SelectAction(int index)
		{
			// The step row is looked up by the selected zone index, so it assumes listboxActions
			// and listboxZones hold the same zones in the same order.
			ListBoxItem itemListBoxZone = listboxActions.ItemContainerGenerator.ContainerFromIndex(listboxZones.SelectedIndex) as ListBoxItem;
			ListBox listHorizontalActions = (ListBox)Utils.GetDescendantByName(itemListBoxZone, "ListBoxHorizontalActions");
			// if the action was added ... when generadtor ends, make the selection. item container maybe not generated...
			if (_addingAction)
			{
				_temporalHorizontalActions = listHorizontalActions;
				_temporalIndexAction = index;
				// A newly added step may have no container yet, so selection is deferred until the
				// row's generator reports ContainersGenerated. The handler is removed before it is
				// added so repeated adds never attach it twice.
				listHorizontalActions.ItemContainerGenerator.StatusChanged -= new EventHandler(ListHorizontalItemContainerGenerator_StatusChanged);
				listHorizontalActions.ItemContainerGenerator.StatusChanged += new EventHandler(ListHorizontalItemContainerGenerator_StatusChanged);
			}
			else
			{
				// if the actions exists select the action as normal...
				SelectAction(listHorizontalActions, index);
			}
 
		}

		// Process selection changed of Zone(listboxZones) manually called to or demarked by code. 
		// Get the index of selected item and make the focus on the ActionList of this item
		// NOTE: to SelectZone:
		//   A: listboxZones.selectedIndex = index; Work
		//   B: listboxZones.SelectedItem Work
		//   C: SelectZone(X) Does not work in some plataforms 
		public void SelectZone(int index)
		{
			if (index == -1)
			{
				return;
			}
			//-- this method does not work some plataforms because of time needed. OK. 
			// this code only work when new items are generated, not update on each item
			SetFocusToZoneControl(listboxZones.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem);
			// ensure action that zone has changed is after zone color set (and the other methods)
			if (_lastZone != null)
			{
				onSelectedZoneChanged(_lastZone.Name);
			}
	  }

	// from outside! (like middle button or previewControl) and only raise selectionchanged once!
	public void SelectZone(Zone zone)
	{
		if (zone == null)
			return;
		listboxZones.SelectedItem = zone;
		
		// scroll contents in order to be visible the selected item!!!
		// if values of Actual offset are zero when (GetItemContainerGenerator.ContainerFromIndex returns null  is Null when scrollViewer.ScrollToItemIndex is called
		// of problems with null ditem container, using ItemSelected Container is not possible. 
		int index = _zones.IndexOf(zone);
		if (listboxZones.ItemContainerGenerator.ContainerFromIndex(index) == null)
		{
			// With CanContentScroll the vertical offset counts items, so the list is moved to put
			// the zone about four rows below the top; index 10 gives offset 6. This is done only
			// when the zone's container is not generated, and zones 0 to 4 need no scroll.
			double verticalOffset = index - 4;
			if (verticalOffset > 0)
				_zonesScrollViewer.ScrollToVerticalOffset(verticalOffset);
		}
	}
	private void SelectZoneFromAction(RadioButton button)
	{
		// The cast expects the zone row's item in listboxActions.
		ListBoxItem listBoxItem = (ListBoxItem)Utils.GetAncestor(button, typeof(ListBoxItem), 2);
		if (listBoxItem != null)
		{
			Zone zone = (Zone)listBoxItem.DataContext;
			if (zone != null)
			{
				// First assign the last zone. Second, when make the selection it is checked in Selected method to see if change has been related to be choosed again.
				_lastZone = zone;
				listboxActions.SelectedItem = zone;
			}
		}
	}

		private void SetFocusToActionControl(ListBoxItem item)
		{
			if (item == null)
				return;

			RadioButton buttonAction = (RadioButton)Utils.GetDescendantByName(item, "ActionButton");
			if (buttonAction != null)
			{
				buttonAction.Focus();
			}
		}
		// vital separated code to call from HorizontalActionsListBox SelectionChanged wich gives as button.dataContext
		private void SetFocusToActionControl(RadioButton buttonAction)
		{
			if (buttonAction == null)
				return;

			// Only one step button stays checked across all zone rows.
			if (_lastActionChecked != null)
			{
				_lastActionChecked.IsChecked = false;
			}

			ListBoxItem listBoxItem;
			ListBox listHorizontalActions;

			if (buttonAction.IsChecked != true) // can be null. Use != for compatibility
			{
				buttonAction.IsChecked = true;
			}
			_lastActionChecked = buttonAction;
			listBoxItem = (ListBoxItem)Utils.GetAncestor(_lastActionChecked, typeof(ListBoxItem), 1);
			listHorizontalActions = (ListBox)Utils.GetAncestor(_lastActionChecked, typeof(ListBox), 1);

			if (listHorizontalActions != null)
			{
				Action action = listBoxItem.DataContext as Action;
				if (action != null)
				{
					listHorizontalActions.SelectedItem = action;
				}
			}
		}

		private void ProcessActionButtonFocus(RadioButton buttonAction)
		{
			SetFocusToActionControl(buttonAction);
			// Ensure the zone role is OK
			SelectZoneFromAction(buttonAction);
		}

		public void AddAction()
		{
			if (_lastZone == null  || actionControl == null)
				return;

			Action action = GetActionData(null);
			if (action == null)
				return;

			insertActionSteps(action, -1);
		}
		/// <summary>
		/// A position of -1 appends the step and selects the last index. Any other position inserts
		/// the step there; for example, position 2 in a zone of 4 steps makes it the third step.
		/// </summary>
		private void insertActionSteps(Action action, int position)
		{
			int index = 0;
			if(position == -1)
			{
				_lastZone.Actions.Add(action);
				if(_lastZone.Actions.Count > 0) // should be true always. ok. self-documented
				   index = _lastZone.Actions.Count - 1;
			}
			else
			{
				index = position;
				_lastZone.Actions.Insert(index, action);
			}
			// Zones flagged ForceLoopIfActionsPresent are switched to looping as soon as they hold
			// a step.
			if(_lastZone.ForceLoopIfActionsPresent && !_lastZone.Loop)
				_lastZone.Loop = true;

			// The flag must be set before SelectAction so that the selection is deferred rather
			// than tried on a container that may not exist yet.
			_addingAction = true;
			SelectAction(index);
			_zones.SetDataModified(false);

			onSelectedZoneActionsChanged(_lastZone.Name);
			// Check if enabled the color for preview change of color and tooltip color of zone button
			onZoneColorChanged(_lastZone.Name, _lastZone.FirstAction.Color1);
		}

		// Raise ActionColorPicker picker with the Action data
		private Action GetActionData(Action action)
		{
			DoEventsService doEventsService = new DoEventsService();
			Color color1;

			if (action == null)
			{
				Color white;
				// New steps start as an opaque light grey (240,240,240) with the theme tempo and a
				// short duration.
				white = new Color();
				white.A = 255;
				white.R = 240;
				white.G = 240;
				white.B = 240;
				color1 = white;

				// The default type is the first one the zone allows, checked in the order colour,
				// morph, pulse. If neither colour nor morph is allowed, the result is Pulse.
				ActionEnum type = (this._lastZone.IsColorAllowed) ? ActionEnum.ColorChange : this._lastZone.IsMorphAllowed ? (ActionEnum.Morph) : (ActionEnum.Pulse);
				action = new Action(-1, type, color1, color1, themeTempo, DurationEnum.Short);
			}
			// The picker edits a duplicate. A Cancel leaves the original action untouched, and an
			// OK copies the values back through action.SetData.
			Action newAction = action.Duplicate();
			actionControl.SetData(newAction, _lastZone.IsColorAllowed, _lastZone.IsMorphAllowed, _lastZone.IsPulseAllowed, !_lastZone.Fixed);

			// The editor is shown and the host is asked to disable itself. The loop below keeps
			// pumping events until actionControl_ButtonPressed sets changesWereAccepted, so this
			// call blocks while the rest of the UI stays responsive.
			onEnabledStateChangeRequested(false);
			actionControl.Visibility = Visibility.Visible;
			// wait for user modify the values and push OK or Cancel
			while (changesWereAccepted == ChangesStatus.NoSelectionOrClosed)
			{
				// Ceded control to the System so that it can process pending events.
				// You should use this method when your code needs to perform a long-running loop. ex. stress test
				doEventsService.Do();
			}
			onEnabledStateChangeRequested(true);

			if (changesWereAccepted == ChangesStatus.Accepted)
			{
				bool isColorChanged = action.Color1 != newAction.Color1;
				action.SetData(newAction.Type, newAction.Color1, newAction.Color2, themeTempo, newAction.Duration);
				_zones.SetDataModified(false);

				// refresh action colors before reset graphics
				if (action.Type == ActionEnum.PPS_Pulse)
					onPPSColorsChanged(action.Color1, action.Color2);

				// The zone colour follows its first step, so the host is told only when the edited
				// step is at index 0 or the zone has no steps yet. A new step is not in the list
				// yet (IndexOf gives -1), so it is reported by insertActionSteps instead.
				if (isColorChanged && (_lastZone.Actions.Count == 0 || _lastZone.Actions.IndexOf(action) == 0))
				{
					onZoneColorChanged(_lastZone.Name, action.Color1);
				}
			}
			else
				action = null;

			// Reset to NoSelectionOrClosed so the next edit waits for a fresh OK or Cancel.
			// Without it, the following call would return at once with this call's answer.
			changesWereAccepted = ChangesStatus.NoSelectionOrClosed;

			return action;
		}

		public void DeleteAction(bool showMsg)
		{
			if (_lastZone == null || _lastActionChecked == null)
				return;

			ListBoxItem listBoxItemAction = (ListBoxItem)Utils.GetAncestor(_lastActionChecked, typeof(ListBoxItem), 1);
			if (listBoxItemAction == null)
				return;

			if (showMsg)
			{
				string message = Properties.Resources.RemoveActionQuestion;
				if (MsgBox.Show(ApplicationSettings.ProductName.ToUpper(), message, MsgBoxIcon.Question, MsgBoxButtons.OKCancel) == MsgBoxResult.Cancel)
					return;
			}
			Action action = listBoxItemAction.DataContext as Action;
			if (action != null)
			{
				// remove minwidth of items before remove it.
				ClearMinWidth();
				_needSetMinWidth = true;
				ListBox listHorizontalActions = (ListBox)Utils.GetAncestor(_lastActionChecked, typeof(ListBox), 1);

				// The index is read before removal. After it, count is the number of remaining
				// steps.
				int index = listHorizontalActions.SelectedIndex;
				_lastActionChecked = null;	// Clear the _lastActionChecked. Prevents SelectAction(index) and double-call SetFocus
				_lastZone.Actions.Remove(action);
				int count = listHorizontalActions.Items.Count;
				if (count > 0)
				{
					// Reset to -1 first so that setting an index again still raises
					// SelectionChanged and refocuses a step.
					listHorizontalActions.SelectedIndex = -1;
					// If the first step was removed, or one step remains, index 0 is selected and
					// the zone colour is re-sent from the new first step. Otherwise the previous
					// step is selected: removing index 3 of 5 leaves 4 and selects index 2.
					if (count == 1 || index == 0)
					{
						listHorizontalActions.SelectedIndex = 0;
						onZoneColorChanged(_lastZone.Name, _lastZone.Actions[0].Color1);
					}
					else
					{
						listHorizontalActions.SelectedIndex = index - 1;
					}
				}
				else
				{
					// With no steps left, the zone is reported as black.
					_lastZone.Loop = false; // force remove loop for zones with no actions.
					onZoneColorChanged(_lastZone.Name, System.Windows.Media.Colors.Black);
				}
				_zones.SetDataModified(false);
			
				onSelectedZoneActionsChanged(_lastZone.Name);
			}
		}

		private void ProcessListBoxHorizontalActionsSelectionChanged(ListBox list)
		{
			if (list != null && list.SelectedIndex != -1)
			{
				SelectAction(list, list.SelectedIndex);
			}
		}

		// select the action in helper list box Actions.
		private void SelectAction(ListBox list, int index)
		{
			if (list != null && (index >= 0 && index < list.Items.Count))
			{
				SetFocusToActionControl(list.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem);
			}
			else
			{
				// Clear the last action checked (could occur when an action is removed)
				if (_lastActionChecked != null)
				{
					_lastActionChecked.IsChecked = false;
					_lastActionChecked = null;
				}
			}
		}

		// The Zone data and Actions seems to be changed because preview pane shows the acuse.
		private void ProcessActionButtonDoubleClick()
		{
			// trigger edit color if allowed
			if (_lastZone.IsUpdateAllowed)
			{
				if (_lastZone == null || _lastActionChecked == null || actionControl == null)
					return;

				// A double-click edits the checked step in place; GetActionData writes the
				// accepted values into it.
				ListBoxItem listBoxItemAction = (ListBoxItem)Utils.GetAncestor(_lastActionChecked, typeof(ListBoxItem), 1);
				if (listBoxItemAction == null)
					return;

				Action action = listBoxItemAction.DataContext as Action;

				GetActionData(action);
			}
		}
		#endregion

		#region Additional functions
		/// <summary>
		/// Checked and Unchecked both end here. Forcing IsChecked to false raises Unchecked and
		/// re-enters this method, which then leaves the box unchanged.
		/// </summary>
		private void ProcessCheckBoxLoopChecked(CheckBox checkBox)
		{
			Zone zone = checkBox.DataContext as Zone;
			if (zone != null)
			{
				listboxZones.SelectedItem = zone;
			}
			// a zone without actions cannot be looped
			if (zone.Actions.Count == 0)
			{
				checkBox.IsChecked = false;
			}
			_zones.SetDataModified(false);
		}
		#endregion

		#region Command binding handling
		private void canExecuteCut(CanExecuteRoutedEventArgs e)
		{
			canExecuteCopy(e);
			// Cut needs what Copy needs, and deleting steps must also be allowed.
			e.CanExecute &= AllowDeleteActions;
		}
		private void canExecuteCopy(CanExecuteRoutedEventArgs e)
		{
			// PPS_Pulse steps cannot be copied.
			e.CanExecute = _lastActionChecked != null && !((_lastActionChecked.DataContext as ActionView).Action.Type == ActionEnum.PPS_Pulse);
			e.Handled = true;
		}

		private void canExecutePaste(CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _lastZoneChecked != null && this.AllowAddActions;

			if(e.CanExecute)
			{
				// Paste is offered only when the zone allows the clipboard step's type. Any other
				// type, including PPS_Pulse, is refused.
				Action action = clipboardHelper.GetAction(themeTempo);

				switch(action.Type)
				{
					case ActionEnum.Morph:
						e.CanExecute = _lastZone.IsMorphAllowed;
						break;
					case ActionEnum.Pulse:
						e.CanExecute = _lastZone.IsPulseAllowed;
						break;
					case ActionEnum.ColorChange:
						e.CanExecute = _lastZone.IsColorAllowed;
						break;
					default:
						e.CanExecute = false;
						break;
				}
			}

			e.Handled = true;
		}
		private void copyAction()
		{
			ActionView action = _lastActionChecked.DataContext as ActionView;
			if (action == null)
				return;
			this.clipboardHelper.CopyAction(action.Action);
		}
		private void pasteAction()
		{
			Action action = this.clipboardHelper.GetAction(this.themeTempo);
			// The pasted step goes right after the selected one; with no selection it is appended
			// (-1).
			int position = (_lastActionChecked != null) ? _lastZone.Actions.IndexOf((_lastActionChecked.DataContext as ActionView).Action) + 1 : -1;
			this.insertActionSteps(action, position);
		}
		#endregion
	}
}
