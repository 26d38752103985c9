/// <summary>
/// Called with the button the user chose when the message window closes.
/// </summary>
public delegate void MessageWindowCallback(MessageWindowResultType result);

public enum MessageWindowTitleType
{
	Notice,
	Alert,
}

public enum MessageWindowResultType
{
	Yes,
	No,
	Cancel,
}
