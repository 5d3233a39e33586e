/// <summary>
/// Four link file kinds, numbered zero to three in declaration order.
/// </summary>
public enum IAPLinkFileType
{
	Icon1,
	Icon2,
	LostWin,
	HealthWin
}
