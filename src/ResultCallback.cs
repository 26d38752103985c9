/// <summary>
/// The outcome of a social provider's call: a SocialErrorType code. The callee returns whether it
/// handled it.
/// </summary>
public delegate bool ResultCallback(int errorCode);
