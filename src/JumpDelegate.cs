/// <summary>
/// Parameterless void callback type with the same shape as DeathDelegate.
/// </summary>
public delegate void JumpDelegate();
