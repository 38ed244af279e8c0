// Stand-in for UnityEngine (Unity engine): plain, enough for the game's code to run. Immediate-mode GUI (OnGUI dev
// panels): nothing is drawn; each frame's OnGUI pass records its labels, buttons and text fields for the host
// (EngineHost.ControlesGUI), and a button answers true, or a field gives a new text, only when the host clicks or
// types into it for the next pass (EngineHost.PulsarGUI / EscribirGUI).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent() { text = ""; tooltip = ""; }
        public GUIContent(string text) { this.text = text; tooltip = ""; }
        public GUIContent(Texture image) { this.image = image; text = ""; tooltip = ""; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; tooltip = ""; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }
        public static GUIContent none { get { return new GUIContent(""); } }
        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    public class GUIStyle
    {
        public GUIStyle() { name = ""; }
        /// <summary>
        /// Copies only the name, alignment, font size, wrapping, fixed and stretch sizes and the
        /// normal state. Unity's copy also takes richText, margin, padding and the other states.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null) { name = ""; return; }
            name = other.name; alignment = other.alignment; fontSize = other.fontSize; wordWrap = other.wordWrap;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
            normal.textColor = other.normal.textColor; normal.background = other.normal.background;
        }
        public static GUIStyle none { get { return new GUIStyle(); } }
        public string name { get; set; }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; } = true;
        public bool stretchHeight { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public float lineHeight { get { return fontSize > 0 ? fontSize * 1.2f : 16f; } }

        // No font here: a rough size, fontSize (or 12) points per character wide.
        public Vector2 CalcSize(GUIContent content)
        {
            float c = fontSize > 0 ? fontSize : 12f;
            int n = content != null && content.text != null ? content.text.Length : 0;
            return new Vector2(n * c * 0.6f + padding.horizontal, lineHeight + padding.vertical);
        }
        /// <summary>
        /// The width is ignored, so wrapped text never gets taller here, as it does in Unity for a
        /// word-wrapping style.
        /// </summary>
        public float CalcHeight(GUIContent content, float width) { return CalcSize(content).y; }
        /// <summary>
        /// Gives a new empty style that carries only the name, while Unity looks the name up in the
        /// current skin.
        /// </summary>
        public static implicit operator GUIStyle(string str) { GUIStyle s = new GUIStyle(); s.name = str; return s; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public Font font { get; set; }
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle textField { get; set; } = new GUIStyle();
        public GUIStyle textArea { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle toggle { get; set; } = new GUIStyle();
        public GUIStyle window { get; set; } = new GUIStyle();
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
        /// <summary>
        /// Searches only customStyles, so "button" or "label" miss here, though Unity finds the
        /// skin's built-in styles by those names. A miss gives a new empty style.
        /// </summary>
        public GUIStyle GetStyle(string styleName)
        {
            foreach (GUIStyle s in customStyles) if (s != null && s.name == styleName) return s;
            return new GUIStyle();
        }
        public GUIStyle FindStyle(string styleName)
        {
            foreach (GUIStyle s in customStyles) if (s != null && s.name == styleName) return s;
            return null;
        }
    }

    public class Font : Object
    {
        public Font() { name = ""; }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; }
        public Material material { get; set; }
        public bool dynamic { get { return true; } }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption(string tipo, float valor) { this.tipo = tipo; this.valor = valor; }
        internal readonly string tipo;
        internal readonly float valor;
    }

    public class GUI
    {
        static GUISkin piel;
        public static GUISkin skin { get { if (piel == null) piel = new GUISkin(); return piel; } set { piel = value; } }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static string tooltip { get; set; } = "";

        internal static readonly List<string> s_Controles = new List<string>();
        internal static string s_Boton, s_Texto;
        internal static int s_Campo = -1;
        static int s_Campos;

        // One OnGUI pass: what it draws replaces the last pass's; the host's click or typing lasts this pass only, and
        // after it the pass runs again (Unity's repaint after an input event)
        internal static void Pasada(Action onGUI)
        {
            // Read before the input is cleared, so a pass that carries a click or typing runs once
            // more without it.
            bool evento = s_Boton != null || s_Campo >= 0;
            s_Controles.Clear();
            s_Campos = 0;
            onGUI();
            s_Boton = null;
            s_Campo = -1;
            if (evento) Pasada(onGUI);
        }
        internal static void Etiqueta(string text) { s_Controles.Add("\"" + text + "\""); }
        /// <summary>
        /// Matched by label text, not by control, so every button with the clicked text in that
        /// pass answers true.
        /// </summary>
        internal static bool Boton(string text) { s_Controles.Add("[botón " + text + "]"); return text == s_Boton; }
        internal static string Campo(string text)
        {
            // Fields are matched by their order in the pass, so a field added or removed ahead of
            // another shifts which field receives the host's text.
            if (s_Campos == s_Campo) { text = s_Texto; changed = true; }
            s_Controles.Add("[campo " + s_Campos++ + " \"" + text + "\"]");
            return text;
        }

        public static void Label(Rect position, string text) { Etiqueta(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Etiqueta(text); }
        public static void Label(Rect position, GUIContent content) { Etiqueta(content.text); }
        public static void Label(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { Etiqueta(text); }
        public static void Box(Rect position, string text, GUIStyle style) { Etiqueta(text); }
        public static void Box(Rect position, GUIContent content) { Etiqueta(content.text); }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static bool Button(Rect position, string text) { return Boton(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Boton(text); }
        public static bool Button(Rect position, GUIContent content) { return Boton(content.text); }
        public static bool Button(Rect position, Texture image) { return false; }
        public static bool RepeatButton(Rect position, string text) { return false; }
        /// <summary>
        /// Toggles, sliders and repeat buttons are not recorded and keep their value, since no host
        /// input reaches them.
        /// </summary>
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static string TextField(Rect position, string text) { return Campo(text); }
        /// <summary>
        /// maxLength is ignored, so typed text longer than it comes back whole, unlike Unity, which
        /// cuts it to that length.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength) { return Campo(text); }
        public static string TextField(Rect position, string text, GUIStyle style) { return Campo(text); }
        public static string TextArea(Rect position, string text) { return Campo(text); }
        public static string PasswordField(Rect position, string password, char maskChar) { return Campo(password); }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        /// <summary>
        /// The window function is never called, so nothing inside the window is recorded or can be
        /// clicked; Unity calls it during the pass.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
        public static void FocusControl(string name) { }
        public static void SetNextControlName(string name) { }
        public static string GetNameOfFocusedControl() { return ""; }

        public delegate void WindowFunction(int id);
    }

    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

    public class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption("MaxHeight", maxHeight); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand ? 1f : 0f); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand ? 1f : 0f); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Etiqueta(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Etiqueta(text); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Etiqueta(content.text); }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Etiqueta(text); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Etiqueta(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Boton(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Boton(text); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Boton(content.text); }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return false; }
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return false; }
        public static bool RepeatButton(string text, params GUILayoutOption[] options) { return false; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Campo(text); }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.Campo(text); }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Campo(text); }
        public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.Campo(text); }
        public static string TextArea(string text, int maxLength, params GUILayoutOption[] options) { return GUI.Campo(text); }
        public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options) { return GUI.Campo(password); }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return selected; }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void BeginArea(Rect screenRect, string text) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    public class GUILayoutUtility
    {
        // No layout pass: the rect has the asked size at the origin.
        public static Rect GetRect(float width, float height) { return new Rect(0f, 0f, width, height); }
        public static Rect GetRect(float width, float height, params GUILayoutOption[] options) { return new Rect(0f, 0f, width, height); }
        public static Rect GetRect(float width, float height, GUIStyle style) { return new Rect(0f, 0f, width, height); }
        public static Rect GetRect(GUIContent content, GUIStyle style) { Vector2 s = style != null ? style.CalcSize(content) : Vector2.zero; return new Rect(0f, 0f, s.x, s.y); }
        /// <summary>
        /// Always a 1 by 1 rect at the origin here, not the rect of the last laid-out control as in
        /// Unity.
        /// </summary>
        public static Rect GetLastRect() { return new Rect(0f, 0f, 1f, 1f); }
    }
}
