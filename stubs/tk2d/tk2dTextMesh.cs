// Stand-in for 2D Toolkit (tk2d): tk2dTextMesh, a text label with an estimated size.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
    public string text = string.Empty;
    public Color color = Color.white;
    public Vector3 scale = new Vector3(1f, 1f, 1f);
    /// <summary>Fixed advance of every character and height of a line, at scale 1.</summary>
    public float charWidth = 20f;
    public float lineHeight = 40f;

    public void Commit() {
    }

    /// <summary>
    /// Left-anchored bounds of s: the longest line's characters times charWidth, by the number of
    /// lines times lineHeight, both times scale.
    /// </summary>
    public Bounds GetEstimatedMeshBoundsForString(string s) {
        string[] lines = (s ?? string.Empty).Split('\n');
        int longest = 0;
        foreach (string line in lines) {
            if (line.Length > longest) longest = line.Length;
        }
        float w = longest * charWidth * scale.x;
        float h = lines.Length * lineHeight * scale.y;
        return new Bounds(new Vector3(w / 2f, -h / 2f, 0f), new Vector3(w, h, 0f));
    }
}
