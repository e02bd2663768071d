// Stand-in for Unity's UnityEngine.TextEditor as the game uses it: select all of a text and copy it to the
// clipboard, here a static string that the player can read.
namespace UnityEngine
{
    public class TextEditor
    {
        /// <summary>What Copy() put on the clipboard (host-facing).</summary>
        public static string clipboard { get; internal set; }

        string selection = "";

        public string text { get; set; } = "";
        public void SelectAll() { selection = text ?? ""; }
        public void Copy() { if (selection.Length > 0) clipboard = selection; }
    }
}
