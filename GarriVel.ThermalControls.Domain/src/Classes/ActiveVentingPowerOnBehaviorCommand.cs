using System.Diagnostics.CodeAnalysis;
using GarriVel.ThermalControls.Domain.Profiles;

namespace GarriVel.ThermalControls.Domain.Classes
{
  [ExcludeFromCodeCoverage]
  /// <summary>
  /// Command used to set the power on behavior of the active vents
  /// </summary>
  public class ActiveVentingPowerOnBehaviorCommand : EquatableCommand
  {
    #region Properties

    /// <summary>
    /// Command Name of the power on behavior setting
    /// </summary>
    public SettingType CommandName
    {
      get { return SettingType.PowerOnBehavior; }
    }

    public bool ShouldFlareUpVentsAndFans { get; set; }

    /// <summary>
    /// The profile service being used
    /// </summary>
    public ProfileService ProfileService { get; set; }

    #endregion //Properties
    #region Methods

    /// <summary>
    /// Execute this command by calling the ProfileService.SetActiveVentingPowerOnBehavior method
    /// </summary>
    public void Execute()
    {
      ProfileService.SetActiveVentingPowerOnBehavior(ShouldFlareUpVentsAndFans);
    }

    /// <summary>
    /// True if the command has no distinct purpose
    /// in and of itself, or why bother with the command?
    /// </summary>
    public bool IsRedundant
    {
        get
        {
			// A command is redundant when it would set the behavior the service already reports.
			return ShouldFlareUpVentsAndFans == ProfileService.ActiveVentingPowerOnBehavior.ShouldFlareUpVentsAndFans;
        }
    }

	/// <summary>
	/// Checks to see if the type of command and the command name are the same
	/// </summary>
	/// <param name="other">The other command to test for equality</param>
	/// <returns>
	/// True if the commands are of the same type and their commandName's are the same
	/// </returns>
    public virtual bool Equals(EquatableCommand other)
    {
      // Commands of different concrete types are never equal, even if they share a CommandName.
      if (other == null || GetType() != other.GetType()) return false;
      if (ReferenceEquals(this, other)) return true;
	  // CommandName is constant for this type, so any two instances are equal whatever their
	  // ShouldFlareUpVentsAndFans values. GetHashCode is not overridden here.
	  return CommandName == (other as ActiveVentingPowerOnBehaviorCommand).CommandName;
    }

    #endregion //Methods
  }
}
