using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GarriVel.ThermalControls.Domain.Classes
{
  [ExcludeFromCodeCoverage]
  /// <summary>
  /// Wrapper to contain a collection of equatable commands
  /// </summary>
  public class CommandContainerClass : CommandContainer
  {
    #region Fields
    /// <summary>
    /// Holds at most one command per equality key, because Add removes any equal command first.
    /// </summary>
    private readonly IList<EquatableCommand> commands = new List<EquatableCommand>();    
    #endregion //Fields
    #region Properties

    /// <summary>
    /// Holds true if there are no commands at all in the collection
    /// </summary>
    public bool IsEmpty
    {
      get { return commands.Count == 0; }
    }

    /// <summary>
    /// The number of commands in the collection
    /// </summary>
    public int Count
    {
      get { return commands.Count; }
    }

    /// <summary>
    ///   Contains the commands that this container holds
    /// </summary>
    public IEnumerable<EquatableCommand> Commands
    {
        get { return commands; }
    }

	/// <summary>
	///   Add an equatable command to the container:
	///	  Note: an equal command already there is removed first, and the command is only added if it isn't redundant!
	/// </summary>
	/// <param name="equatableCommand">The command to be added</param>
	public void Add(EquatableCommand equatableCommand)
	{
	  // Removing before adding means a newer command replaces an older one with the same key. If
	  // the newer one is redundant, the old one is dropped and nothing takes its place.
	  RemoveIfPresent(equatableCommand);
	  AddIfNotRedundant(equatableCommand);
	}

	private void AddIfNotRedundant(EquatableCommand equatableCommand)
	{
	  if (!equatableCommand.IsRedundant)
	  {
		commands.Add(equatableCommand);
	  }
	}

	private void RemoveIfPresent(EquatableCommand equatableCommand)
	{
	  // List.Remove uses Equals, which for these commands compares type and CommandName, not
	  // payload.
	  commands.Remove(equatableCommand);
	}

	/// <summary>
	/// Used to see if the container has a certain command in it
	/// </summary>
	/// <param name="equatableCommand">the command type to look for</param>
	/// <returns>True if an equal command is in the container</returns>
	public bool Has(EquatableCommand equatableCommand)
	{
	  // Matches by command kind, not by value.
	  return commands.Contains(equatableCommand);
	}
    #endregion //Properties
    #region Methods

    /// <summary>
    /// Clear all the commands from the container
    /// </summary>
    public void Clear()
    {
      commands.Clear();
    }

    #endregion //Methods
  }
}
