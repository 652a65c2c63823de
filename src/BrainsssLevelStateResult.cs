/// <summary>
/// Declares a set of shared level outcomes, each a LevelStateResult made once through
/// LevelStateResult.Create from a name and a description, grouped as success and failure results
/// for conditions such as escapes, kills and timers.
/// </summary>
public class BrainsssLevelStateResult : LevelStateResult
{
	#region Constructors
	/// <summary>
	/// Only forwards the name and description to the base constructor; the shared results below
	/// come from LevelStateResult.Create instead.
	/// </summary>
	public BrainsssLevelStateResult(string name, string description) : base(name, description) {}
	#endregion

	#region SuccessStates
	/// <summary>
	/// Static initialisers run once, before the class is first used, so every reader sees the same
	/// instance unless code reassigns the field.
	/// </summary>
	public static LevelStateResult FailureZombiesDead = LevelStateResult.Create("Zombies dead Failure", "All zombies were killed");
	public static LevelStateResult FailureTimer = LevelStateResult.Create("Timer Failure", "Player failed to complete by a given time");
	public static LevelStateResult FailureMaxHumansEscaped = LevelStateResult.Create("Humans escaped Failure", "Too many humans escaped");
	/// <summary>
	/// Escape checks come in pairs: this result and FailureMaxHumansEscaped cover the human limit,
	/// the next two the zombie minimum.
	/// </summary>
	public static LevelStateResult SuccessMaxHumansEscaped = LevelStateResult.Create("Humans escaped success", "Player prevented the min amount of humans from escaping");
	public static LevelStateResult FailureMinZombiesEscaped = LevelStateResult.Create("Zombie escape failure", "Not enough zombies escaped");
	public static LevelStateResult SuccessMinZombiesEscaped = LevelStateResult.Create("Zombies escape success", "The min amount of zombies escaped");
	public static LevelStateResult FailureMustLive = LevelStateResult.Create("Entities Killed Failure", "Player killed a needed entity");
	public static LevelStateResult SuccessKilledAll = LevelStateResult.Create("All humans killed Success", "Player killed all humans");
	public static LevelStateResult SuccessMustKill = LevelStateResult.Create("Entities killed Success", "Player killed all target entities");
	/// <summary>
	/// Pairs with FailureTimer.
	/// </summary>
	public static LevelStateResult SuccessTimer = LevelStateResult.Create("Timer Success", "Player survived for a given time");
	#endregion
}
