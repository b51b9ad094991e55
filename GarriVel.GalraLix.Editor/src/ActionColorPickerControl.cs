/*
 * A WPF user control that edits one Action in place (type, two colors and duration) and can be
 * dragged around inside a canvas named "zoneLedMap" in its top ancestor. SetData keeps a copy of
 * the action, shows either the Color/Morph/Pulse radio buttons or the plugged-in/on-battery pair,
 * and mutes events while it sets up the controls. After that, color picker changes and radio
 * button checks write into the shared action field and raise DataChanged. OK and Cancel raise
 * ButtonPressed, and Cancel first copies the saved values back onto the same action object.
 * Boundaries and storyboards are set up only in init, which runs on Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GarriVel.GalraLix.Tools;
using Action = GarriVel.GalraLix.Tools.Action;

namespace GarriVel.GalraLix.Editor
{
	public partial class ActionColorPickerControl : UserControl
	{
		#region Dependency properties

		private static readonly DependencyProperty uiTextVisibilityProperty =
			DependencyProperty.Register("UITextVisibility", typeof(Visibility), typeof(ActionColorPickerControl));

		public Visibility UITextVisibility
		{
			get { return (Visibility)GetValue(uiTextVisibilityProperty); }
			set { SetValue(uiTextVisibilityProperty, value); }
		}

		#endregion

		#region Privates

		/// <summary>
		/// Last mouse position relative to topAncestor during a drag. It is reset to (0,0) on
		/// button up, and processMouseMove treats that value as "no drag started".
		/// </summary>
		private Point draggingPoint;
		private IInputElement topAncestor;
		private FrameworkElement canvas;
		/// <summary>
		/// Allowed range for Margin.Left/Top so the control stays inside the canvas, filled by
		/// calculateMinMax.
		/// </summary>
		private double minX;
		private double maxX;
		private double minY;
		private double maxY;
		private WorkingMode mode;

		/// <summary>
		/// The object handed to SetData, which is edited directly. backupAction holds the values
		/// that Cancel restores.
		/// </summary>
		private Action action;
		private Action backupAction;
		/// <summary>
		/// Kept false while SetData checks radio buttons, so the Checked handlers that fire during
		/// setup do not raise DataChanged.
		/// </summary>
		private bool canLaunchEvents;
		private readonly ActionRadioButtonSetter colorSetter = new ActionRadioButtonSetter();
		private Storyboard open;
		private Storyboard close;
		/// <summary>
		/// Tracks which storyboard ran last, so openControl and closeControl never restart the one
		/// already applied.
		/// </summary>
		private bool isOpened;
		/// <summary>
		/// Controls whether mouse enter and leave open and close the control.
		/// </summary>
		private bool applyAnimations;
		private bool allowBlack;

		#endregion

		#region Properties

		public WorkingMode Mode
		{
			get { return mode; }
			set
			{
				mode = value;
				// Zone mode narrows the left column to 60. The advanced grid and the OK/Cancel
				// stack appear only in GroupPowerState.
				gridLeftControls.Width = mode == WorkingMode.Zone ? 60 : 347;
				gridAdvancedMode.Visibility = mode == WorkingMode.GroupPowerState ? Visibility.Visible : Visibility.Collapsed;
				stackButtons.Visibility = mode == WorkingMode.GroupPowerState ? Visibility.Visible : Visibility.Collapsed;
			}
		}
		#endregion
		
		#region Constructor

		public ActionColorPickerControl()
		{
			InitializeComponent();
		}

		#endregion

		#region Events
		public void RefreshLayout(string model)
		{
			dynamicColorPicker.RefreshLayout(model);
		}

		public event ActionDataChangedEventHandler DataChanged;
		public event ButtonPressedEventHandler ButtonPressed;

		#endregion

		#region Publics

		private void init()
		{
			translate();
			setBoundaries();
			initAnimations();
			dynamicColorPicker.SelectedColorChanged += dynamicColorPicker_SelectedColorChanged;
		}

		/// <summary>
		/// A null argument returns without changing anything. The steps run in this order for two
		/// reasons. Panel visibility must be set before setRadioButtonVisibility, because
		/// countVisibleRadioButtons picks its panel by that visibility. The picker must get its
		/// data before a radio button is checked, because the Checked handler copies the picker's
		/// colors into the action.
		/// </summary>
		public void SetData(Action data, bool allowColor, bool allowMorph, bool allowPulse, bool isBlackAllowed)
		{
			if (data == null)
				return;

			canLaunchEvents = false;
			// Only Type, both colors and Duration are saved, because those are the only fields
			// processCancelClick restores.
			backupAction = new Action(0, data.Type, data.Color1, data.Color2, 0, data.Duration);

			action = data;
			allowBlack = isBlackAllowed;
			
			setModeVisibility(data);
			dynamicColorPicker.SetData(data, allowBlack);

			if (action.Type != ActionEnum.PowerState)
				colorSetter.SetActionToRadiobutton(setRightRadioButton(), action);
			else
			{
				colorSetter.SetActionToRadiobutton(radioButtonPluggedIn, radioButtonOnBattery, action);
				// Makes the plugged-in color the one the picker edits first.
				radioButtonPluggedIn.IsChecked = true;
			}

			setRadioButtonVisibility(allowColor, allowMorph, allowPulse);
			setDurationCheckboxStatus();

			canLaunchEvents = true;
		}

		private void setModeVisibility(Action data)
		{
			stackNormalActions.Visibility = data.Type == ActionEnum.PowerState ? Visibility.Collapsed : Visibility.Visible;
			stackPPSActions.Visibility = data.Type == ActionEnum.PowerState ? Visibility.Visible : Visibility.Collapsed;
		}

		private void setDurationCheckboxStatus()
		{
			checkBoxDuration.IsChecked = action.Duration == DurationEnum.Infinite;
		}

		private void setRadioButtonVisibility(bool allowColor, bool allowMorph, bool allowPulse)
		{
			radiobuttonColor.Visibility = allowColor ? Visibility.Visible : Visibility.Collapsed;
			radiobuttonMorph.Visibility = allowMorph ? Visibility.Visible : Visibility.Collapsed;
			radiobuttonPulse.Visibility = allowPulse ? Visibility.Visible : Visibility.Collapsed;

			// In GroupPowerState the control is opened and stays open, since applyAnimations false
			// stops mouse leave from closing it. In other modes it starts closed and expands on
			// hover only when there is a choice to show. For example, with only Color allowed
			// there is 1 visible button, so there is no hover expansion.
			if (mode == WorkingMode.GroupPowerState)
			{
				if(!isOpened)
					openControl();

				applyAnimations = false;
			}
			else
			{
				if(isOpened)
					closeControl();

				applyAnimations = countVisibleRadioButtons() > 1 || action.Type == ActionEnum.PowerState;
			}

			// The bounds depend on the control's own Width and Height, so they are recomputed
			// here.
			calculateMinMax();
		}

		/// <summary>
		/// Any type other than Morph or Pulse, Color included, selects the Color button.
		/// </summary>
		private RadioButton setRightRadioButton()
		{
			switch (action.Type)
			{
				case ActionEnum.Morph:
					radiobuttonMorph.IsChecked = true;
					return radiobuttonMorph;
				case ActionEnum.Pulse:
					radiobuttonPulse.IsChecked = true;
					return radiobuttonPulse;
				default:
					radiobuttonColor.IsChecked = true;
					return radiobuttonColor;
			}
		}

		#endregion

		#region Privates

		private void translate()
		{
			radiobuttonColor.Content = Properties.Resources.Color;
			radiobuttonMorph.Content = Properties.Resources.Morph;
			radiobuttonPulse.Content = Properties.Resources.Pulse;
			checkBoxDuration.Content = Properties.Resources.ExtentDurationInfo;
			buttonOk.Content = Properties.Resources.Ok.ToUpper();
			buttonCancel.Content = Properties.Resources.Cancel.ToUpper();
			labelPluggedIn.Content = Properties.Resources.PluggedInInfo;
			labelOnBattery.Content = Properties.Resources.OnBatteryInfo;
		}

		private void setBoundaries()
		{
			topAncestor = Utils.GetTopAncestor(this) as IInputElement;
			// If no element has that name, canvas stays null and all four bounds remain 0, so
			// dragging keeps the margin at 0,0.
			canvas = Utils.GetDescendantByName(topAncestor as DependencyObject, "zoneLedMap") as FrameworkElement;
			calculateMinMax();
		}

		private void calculateMinMax()
		{
			if (canvas == null)
				return;

			minX = canvas.Margin.Left;
			// Example: canvas margin left 20, canvas width 500, control width 200 gives minX 20
			// and maxX 320. The control's right edge then never passes 520.
			maxX = canvas.Width + minX - Width;
			minY = canvas.Margin.Top;
			maxY = canvas.Height + minY - Height;
		}

		private double getXInsideBoundaries(double x)
		{
			if (x < minX)
				return minX;
			if (x > maxX)
				return maxX;
			return x;
		}

		private double getYInsideBoundaries(double y)
		{
			if (y < minY)
				return minY;
			if (y > maxY)
				return maxY;
			return y;
		}

		private void processMouseMove()
		{
			Point point = Mouse.GetPosition(topAncestor);
			double deltaX = point.X - draggingPoint.X;
			double deltaY = point.Y - draggingPoint.Y;

			// This condition holds exactly when draggingPoint is (0,0), meaning no press has been
			// recorded, so the move is ignored.
			if (deltaX == point.X && deltaY == point.Y)
				return;

			// Moves by the delta since the last event and clamps the result. For example, Left 100
			// with the mouse moving from x 50 to 65 gives 115, then clamped. Right and bottom are
			// zeroed.
			Margin = new Thickness(getXInsideBoundaries(Margin.Left + deltaX),
			                       getYInsideBoundaries(Margin.Top + deltaY),
			                       0, 0);

			draggingPoint = point;
		}
		
		private void processLeftButtonDown(IInputElement element)
		{
			// Capturing keeps move events coming to the element even outside its bounds. mouseMove
			// only acts while the capture is on its sender.
			Mouse.Capture(element);
			draggingPoint = Mouse.GetPosition(topAncestor);
		}

		private void onActionDataChanged()
		{
			if (DataChanged != null)
				DataChanged(action);
		}

		private void onButtonPressed(bool accepted)
		{
			if (ButtonPressed != null)
				ButtonPressed(accepted);
		}

		/// <summary>
		/// Resets all three foregrounds so that only the button colorSetter paints next shows the
		/// action's colors.
		/// </summary>
		private void clearRadioButtonColors()
		{
			radiobuttonColor.Foreground = Brushes.Gray;
			radiobuttonMorph.Foreground = new LinearGradientBrush(Colors.Gray, Colors.WhiteSmoke, 0);
			radiobuttonPulse.Foreground = Brushes.Gray;
		}

		#endregion

		#region Publics

		/// <summary>
		/// In power-state layout it returns whichever of the two state buttons is checked.
		/// Otherwise it returns the first checked RadioButton in the normal stack, falling back to
		/// Color.
		/// </summary>
		private RadioButton getSelectedRadioButton()
		{
			if (stackPPSActions.Visibility == Visibility.Visible)
				return radioButtonPluggedIn.IsChecked.Value ? radioButtonPluggedIn : radioButtonOnBattery;

			foreach (object child in stackNormalActions.Children)
				if (child is RadioButton && ((RadioButton)child).IsChecked.Value)
					return (RadioButton)child;

			return radiobuttonColor;
		}

		private int countVisibleRadioButtons()
		{
			int visibleRadioButtons = 0;
			Panel panel = stackNormalActions.Visibility == Visibility.Visible ? stackNormalActions : stackPPSActions;
			foreach (object child in panel.Children)
			{
				RadioButton radioButtonInPanel = child as RadioButton;
				if (radioButtonInPanel != null && radioButtonInPanel.Visibility == Visibility.Visible)
					visibleRadioButtons++;
			}

			return visibleRadioButtons;
		}
		#endregion

		#region Privates
		private void processSelectedColorChanged(Color primaryColor, Color secondaryColor)
		{
			setColorToAction(primaryColor, secondaryColor);

			// Only Zone mode reports each color change at once. Other modes deliver the result
			// through ButtonPressed.
			if (mode == WorkingMode.Zone)
				onActionDataChanged();

			if (action.Type != ActionEnum.PowerState)
				colorSetter.SetActionToRadiobutton(getSelectedRadioButton(), action);
			else
				colorSetter.SetActionToRadiobutton(radioButtonPluggedIn, radioButtonOnBattery, action);
		}

		private void setColorToAction(Color primaryColor, Color secondaryColor)
		{
			if (action.Type != ActionEnum.PowerState)
			{
				action.Color1 = primaryColor;
				// Color2 keeps the secondary color only for Morph, and every other non-power type
				// gets black.
				action.Color2 = action.Type == ActionEnum.Morph ? secondaryColor : Colors.Black;
				return;
			}
			// For power states the checked radio button decides which state color is overwritten:
			// Color1 when plugged in, otherwise Color2.
			if (radioButtonPluggedIn.IsChecked.Value)
				action.Color1 = primaryColor;
			else
				action.Color2 = secondaryColor;
		}

		private void processRadioButtonChecked(RadioButton radiobutton, ActionEnum actionType)
		{
			// Type is set first so setColorToAction branches on the newly chosen type.
			action.Type = actionType;
			if (action.Type != ActionEnum.PowerState)
			{
				setColorToAction(dynamicColorPicker.PrimaryColor, dynamicColorPicker.SecondaryColor);
				dynamicColorPicker.SetData(action, allowBlack);
				clearRadioButtonColors();
				colorSetter.SetActionToRadiobutton(radiobutton, action);
			}
			else
			{
				// Loads the checked state's stored color into both picker colors, so the picker
				// shows that state. Nothing is written back here.
				dynamicColorPicker.PrimaryColor = radioButtonPluggedIn.IsChecked.Value ? action.Color1 : action.Color2;
				dynamicColorPicker.SecondaryColor = radioButtonPluggedIn.IsChecked.Value ? action.Color1 : action.Color2;
			}

			// Data changes stay silent during SetData and always in GroupPowerState.
			if (!canLaunchEvents || mode == WorkingMode.GroupPowerState)
				return;

			onActionDataChanged();
		}

		#endregion

		#region Animations

		private void initAnimations()
		{
			open = (Storyboard)FindResource("openControl");
			close = (Storyboard)FindResource("closeControl");
			preparePPSAnimations();
		}

		private void preparePPSAnimations()
		{
			preparePPSAnimation("ACCharging");
			preparePPSAnimation("Sleep");
			preparePPSAnimation("LowBattery");
		}

		/// <summary>
		/// Each power-state storyboard loops forever at double speed and starts once, without being
		/// controllable.
		/// </summary>
		private void preparePPSAnimation(string name)
		{
			Storyboard storyboard = (Storyboard) FindResource(name);
			storyboard.RepeatBehavior = RepeatBehavior.Forever;
			storyboard.SpeedRatio = 2;
			storyboard.Begin(this, false);
		}

		/// <summary>
		/// The running storyboard is stopped before the other begins. Begin is called with
		/// isControllable true because Stop(this) only works on controllable storyboards.
		/// </summary>
		private void startAnimation(Storyboard start, Storyboard stop)
		{
			if(stop != null)
				stop.Stop(this);
			
			if (start != null)
				start.Begin(this, HandoffBehavior.Compose, true);
		}

		public void SetTitle(string title)
		{
			labelCaption.Content = title;
		}

		/// <summary>
		/// Copies the saved values onto the same object, so any holder of that reference sees the
		/// original values before ButtonPressed(false) is raised.
		/// </summary>
		private void processCancelClick()
		{
			action.Type = backupAction.Type;
			action.Color1 = backupAction.Color1;
			action.Color2 = backupAction.Color2;
			action.Duration = backupAction.Duration;

			onButtonPressed(false);
			Visibility = Visibility.Collapsed;
		}

		public void CloseIfOpen()
		{
			// Closing a visible GroupPowerState editor from outside counts as a cancel.
			if(mode == WorkingMode.GroupPowerState && Visibility == Visibility.Visible)
				processCancelClick();
		}

		private void openControl()
		{
			if(isOpened)
				return;
				
			startAnimation(open, close);
			isOpened = true;
		}

		private void closeControl()
		{
			if(!isOpened)
				return;
				
			startAnimation(close, open);
			isOpened = false;
		}
		#endregion

		#region Handlers

		private void dynamicColorPicker_SelectedColorChanged(Color primaryColor, Color secondaryColor)
		{
			processSelectedColorChanged(primaryColor, secondaryColor);
		}

		private void mouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// If the sender is not an IInputElement, element is null, and Mouse.Capture(null)
			// releases capture instead.
			IInputElement element = sender as IInputElement;
			processLeftButtonDown(element);
		}
		
		private void mouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Mouse.Capture(null);
			// Restores the (0,0) value that processMouseMove reads as no active drag.
			draggingPoint = new Point();
		}

		private void mouseMove(object sender, MouseEventArgs e)
		{
			if(e.LeftButton != MouseButtonState.Pressed || Mouse.Captured != sender)
				return;
				
			processMouseMove();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			init();
		}

		private void radiobuttonColor_Checked(object sender, RoutedEventArgs e)
		{
			processRadioButtonChecked(radiobuttonColor, ActionEnum.Color);
		}

		private void radiobuttonMorph_Checked(object sender, RoutedEventArgs e)
		{
			processRadioButtonChecked(radiobuttonMorph, ActionEnum.Morph);
		}

		private void radiobuttonPulse_Checked(object sender, RoutedEventArgs e)
		{
			processRadioButtonChecked(radiobuttonPulse, ActionEnum.Pulse);
		}

		private void radioButtonPowerStates_Checked(object sender, RoutedEventArgs e)
		{
			processRadioButtonChecked(sender as RadioButton, ActionEnum.PowerState);
		}
		
		private void UserControl_MouseEnter(object sender, MouseEventArgs e)
		{
			if(!applyAnimations)
				return;
			
			openControl();
		}

		private void UserControl_MouseLeave(object sender, MouseEventArgs e)
		{
			if(!applyAnimations)
				return;
			
			closeControl();
		}

		private void buttonOk_Click(object sender, RoutedEventArgs e)
		{
			// OK keeps the edited action and raises ButtonPressed(true) before the control is
			// hidden and closed.
			onButtonPressed(true);
			Visibility = Visibility.Collapsed;
			closeControl();
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			processCancelClick();
			closeControl();
		}

		private void checkBoxDuration_Checked(object sender, RoutedEventArgs e)
		{
			// The checkbox maps directly to Infinite when checked and Default when unchecked.
			// setDurationCheckboxStatus uses the same mapping when it loads the action.
			action.Duration = DurationEnum.Infinite;
		}

		private void checkBoxDuration_Unchecked(object sender, RoutedEventArgs e)
		{
			action.Duration = DurationEnum.Default;
		}

		#endregion
	}
}
