/// <summary>
/// Negative codes posted as socket connect, error and disconnect events.
/// </summary>
public class Protocal
{
	public const int Connect = -1;
	public const int Exception = -2;
	public const int Disconnect = -3;
}
