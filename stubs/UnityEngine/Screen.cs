// Part of the Unity engine stand-in (stubs/UnityEngine): the screen, 1280 by 720 pixels.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }
}
