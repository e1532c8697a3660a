/// <summary>
/// Three values for which wheels are driven: front, back or all.
/// </summary>
public enum JWheelDrive { Front, Back, All };
