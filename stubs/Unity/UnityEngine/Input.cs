// Stand-in for UnityEngine (Unity engine): plain, enough for the game's code to run. Input: there is no mouse,
// keyboard or accelerometer here: every question is answered "no input", except the touches the host puts on the
// screen (EngineHost.SetTouches), which, as on a phone, also stand for mouse button 0 (simulateMouseWithTouches):
// down while a finger is on, pressed the frame one begins, released the frame one ends, at the first finger.
using System;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly Touch[] sinToques = new Touch[0];
        internal static Touch[] s_Toques = sinToques;

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool imeIsSelected { get { return false; } }
        public static string compositionString { get { return ""; } }
        public static string inputString { get { return ""; } }
        public static bool anyKey { get { return false; } }
        public static bool anyKeyDown { get { return false; } }
        public static bool mousePresent { get { return false; } }
        /// <summary>
        /// touchSupported stays false even while the host supplies touches; Unity reports true on a
        /// device with a touch screen.
        /// </summary>
        public static bool touchSupported { get { return false; } }
        public static Vector3 mousePosition { get { return s_Toques.Length > 0 ? (Vector3)s_Toques[0].position : Vector3.zero; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }

        public static int touchCount { get { return s_Toques.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Toques.Clone(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Toques.Length) throw new ArgumentException("Index out of bounds.");
            return s_Toques[index];
        }

        public static bool GetMouseButton(int button) { return Raton(button, t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled); }
        public static bool GetMouseButtonDown(int button) { return Raton(button, t => t.phase == TouchPhase.Began); }
        public static bool GetMouseButtonUp(int button) { return Raton(button, t => t.phase == TouchPhase.Ended); }
        static bool Raton(int button, Predicate<Touch> fase) { return button == 0 && simulateMouseWithTouches && Array.Exists(s_Toques, fase); }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKeyUp(string name) { return false; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static void ResetInputAxes() { }
    }

    // The on-screen keyboard: never shown here; it keeps the text it was opened with.
    public class TouchScreenKeyboard
    {
        TouchScreenKeyboard(string text) { this.text = text ?? ""; }

        public string text { get; set; }
        public bool active { get; set; }
        /// <summary>
        /// done is true from the moment Open returns and wasCanceled is false, so code that waits
        /// for the keyboard to close goes on at once with the text it passed in; in Unity done
        /// stays false until the user finishes, and the type, autocorrection, multiline and secure
        /// arguments of Open, all ignored here, shape the keyboard shown.
        /// </summary>
        public bool done { get { return true; } }
        public bool wasCanceled { get { return false; } }
        public static bool hideInput { get; set; }
        public static bool visible { get { return false; } }
        public static bool isSupported { get { return false; } }
        public static Rect area { get { return new Rect(0f, 0f, 0f, 0f); } }

        public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return new TouchScreenKeyboard(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) { return new TouchScreenKeyboard(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) { return new TouchScreenKeyboard(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) { return new TouchScreenKeyboard(text); }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7
    }
}
