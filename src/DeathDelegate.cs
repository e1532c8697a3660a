/// <summary>
/// Parameterless void callback type, so any no-argument void method can be assigned.
/// </summary>
public delegate void DeathDelegate();
