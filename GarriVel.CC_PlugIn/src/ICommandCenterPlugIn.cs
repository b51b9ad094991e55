/*
 * Contract a host uses to query, load, show, hide and close a plug-in's view; as an
 * INotifyPropertyChanged, it lets the host observe changes such as Running.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows;


namespace GarriVel.CC_PlugIn
{
    public interface ICommandCenterPlugIn : INotifyPropertyChanged
    {
        string PlugInName { get; }
        string Description { get; }
        string Version { get; }
        string Company { get; }
        string UpdateLink { get; }
        int MinOSVersionRequired { get; }
        BitmapImage ActiveImage { get; }
        bool SupportsLiteUIMode { get; }

        bool Running { get; set; }

        UserControl View { get ; }

        /// <summary>
        /// In CommandCenterPlugIn this returns null when the context is refused or the view cannot
        /// be created.
        /// </summary>
        UserControl LoadView(IDataContext data);
        IDataContext GetToken();
        bool CloseActionRequested(bool forced);
        void DisposeView();
        void HideView();
        void ShowView();
        bool IsViewVisible { get; }
        void SetMode(IPlugInMode mode);
    }
}
