// Part of the Unity engine stand-in (stubs/UnityEngine): the on-screen keyboard. There is no screen
// here: none is ever opened; a keyboard holds its text and active flag.
namespace UnityEngine
{
    public sealed class TouchScreenKeyboard
    {
        public string text { get; set; }
        public bool active { get; set; }
    }
}
