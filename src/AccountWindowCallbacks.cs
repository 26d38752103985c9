/// <summary>
/// Callback signatures for account windows; the bool tells the caller whether the user confirmed or
/// cancelled, and the rest signal only that the window closed.
/// </summary>
public delegate void AccountConfirmWindowCallback(bool yes);

public delegate void CreateAccountLimitNoticeWindowCallback();

public delegate void CreateAccountWindowCallback(bool cancelled);

public delegate void EulaWindowCallback();

public delegate void FacebookLoginWindowCallback();

public delegate void LoginAccountWindowCallback(bool cancelled);

public delegate void NormalLoginMethodWindowCallback(bool cancelled);

public delegate void PhoneNumberWindowCallback(bool yes);

public delegate void SetupAccountWindowCallback();
