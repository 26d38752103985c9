/*
 * Provides shared default HTTP headers, built once by the static constructor, that declare JSON
 * request content.
 */
using System.Collections.Generic;

public class GameClientConfig
{
    private static readonly string ContentType = "application/json";
    public static Dictionary<string, string> Headers;

    static GameClientConfig()
    {
        Headers = new Dictionary<string, string>();
        Headers["Content-Type"] = ContentType;
    }
}
