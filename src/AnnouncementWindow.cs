using UnityEngine;
/// <summary>
/// Called with no arguments once the announcement window is done.
/// </summary>
public delegate void AnnouncementWindowCallback();
