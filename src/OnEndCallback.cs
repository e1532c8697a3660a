/// <summary>
/// Parameterless void callback with the same signature as DeathDelegate and JumpDelegate.
/// </summary>
public delegate void OnEndCallback();
