/*
 * Immutable description of one light's preview: its ID, action type, primary color and secondary
 * color, all set once by the constructor because the setters are private.
 */
using System;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    public class PreviewData
    {
        #region Properties

        public UInt32 LightID { get; private set; }
        public ActionEnum ActionType { get; private set; }
        public System.Windows.Media.Color PrimaryColor { get; private set; }
        public System.Windows.Media.Color SecondaryColor { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The lightIndex argument is stored unchanged as LightID.
        /// </summary>
        public PreviewData(UInt32 lightIndex, ActionEnum actionType, System.Windows.Media.Color primaryColor, System.Windows.Media.Color secondaryColor)
        {
            this.LightID = lightIndex;
            this.ActionType = actionType;
            this.PrimaryColor = primaryColor;
            this.SecondaryColor = secondaryColor;
        }

        #endregion
    }
}
