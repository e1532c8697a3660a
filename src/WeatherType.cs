/// <summary>
/// Same three names as TerrainType, but converting between the two needs an explicit cast.
/// </summary>
public enum WeatherType { Sun, Rain, Snow };
