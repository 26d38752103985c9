// Part of the Unity engine stand-in (stubs/UnityEngine): the on-screen keyboard. There is no screen
// here: Open gives a keyboard that holds its text and active flag and is never done by a user.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7,
    }

    public sealed class TouchScreenKeyboard
    {
        TouchScreenKeyboard(string text) { this.text = text ?? ""; active = true; }

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get { return false; } }
        public bool wasCanceled { get { return false; } }

        public static bool hideInput { get; set; }
        public static bool visible { get { return false; } }

        public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return new TouchScreenKeyboard(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) { return new TouchScreenKeyboard(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) { return new TouchScreenKeyboard(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) { return new TouchScreenKeyboard(text); }
    }
}
