/*
 * Hosts plug-in views on a canvas and tracks the one plug-in currently in front. Adding a plug-in
 * hides the current one before showing or inserting the new view. Removing the current plug-in
 * promotes the first remaining view on the canvas, provided that view is a
 * CommandCenter_UserControl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GarriVel.CC_PlugIn;

namespace GarriVel.CommandCenter
{
    /// <summary>
    /// Interaction logic for TestPIContainer.xaml
    /// </summary>
    public partial class TestPIContainer : UserControl, Domain.ApplicationContainer
    {
        #region Private 
        internal ICommandCenterPlugIn currentPlugIn;
        #endregion

        #region Constructor
        public TestPIContainer()
        {
            InitializeComponent();
        }
        #endregion

        #region IApplicationContainer Members

        public bool AddApplication(ICommandCenterPlugIn PlugIn)
        {
            // The previous plug-in is hidden even when the new one turns out to be null or has no
            // view, which leaves no current plug-in.
            if (currentPlugIn != null)
            {
                currentPlugIn.HideView();
                currentPlugIn = null;
            }

            if (PlugIn != null && PlugIn.View != null)
            {
                // A view already on the canvas is shown again instead of being added a second
                // time.
                if (CanvasPI.Children.Contains(PlugIn.View))
                {
                    PlugIn.ShowView();
                }
                else
                {
                    CanvasPI.Children.Add(PlugIn.View);
                }

                PlugIn.View.Focusable = true;
                PlugIn.View.Focus();

                currentPlugIn = PlugIn;
            }

            // Reports true whether or not a view was shown.
            return true;
        }

        public bool RemoveApplication(ICommandCenterPlugIn plugin)
        {
            if (plugin != null && plugin.View != null)
            {
                // A view that is not on the canvas leaves everything unchanged.
                if (CanvasPI.Children.Contains(plugin.View))
                {
                    CanvasPI.Children.Remove(plugin.View);

                    if (currentPlugIn == plugin)
                    {
                        currentPlugIn = null;

                        // The replacement is the earliest remaining child rather than the last one
                        // shown, and it is used only if it is a CommandCenter_UserControl.
                        if (CanvasPI.Children.Count > 0)
                        {
                            CommandCenter_UserControl newControl = CanvasPI.Children[0] as CommandCenter_UserControl;
                            if (newControl != null)
                            {
                                currentPlugIn = newControl.PlugIn;
                                currentPlugIn.ShowView();
                            }
                            else
                            {
                                currentPlugIn = null;
                            }
                        }
                    }
                }
            }

            return true;
        }
        #endregion
    }
}
