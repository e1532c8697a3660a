/// <summary>
/// Six match-type values, numbered from zero in declaration order.
/// </summary>
public enum GameTypeEnum {
	BombHangar, AllvsAll, BringDownZep, ProtectZep, BombCarriers, CaptureCarriers
}
