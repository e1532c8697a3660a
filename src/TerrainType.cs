/// <summary>
/// Three values that share their names with WeatherType's, yet form a separate type.
/// </summary>
public enum TerrainType { Sun, Rain, Snow };
