/*
 * Draws UI text with its own layout. GetLines measures each glyph and places one rect per line
 * inside the RectTransform's rect. When the text does not fit, it first allows another line, then
 * turns the last space before the overflow into a line break, then, with best fit on, retries one
 * point smaller. GenerateMesh then walks modifiedText, the text with those breaks, and puts one
 * quad per glyph on the matching line rect. Both passes use ParseTags, which shares the style,
 * colour and size stacks and the open-tag list, so each pass clears them first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TextBox : Text
{
    /// <summary>
    /// Scales the step cap in GetLines: the cap is this value times 100, or times 1 when debug is
    /// on.
    /// </summary>
    public int maxIterations = 10;
    /// <summary>
    /// Only y is read: when positive it replaces the layout height, so lines can extend past the
    /// RectTransform's own height.
    /// </summary>
    public Vector2 maxSize = new Vector2(0, 0);
    /// <summary>
    /// Added to the layout rect's position before any line is placed, moving the whole text area.
    /// </summary>
    public Vector2 rectOffset = new Vector2(0, 0);
    public bool debug;
    /// <summary>
    /// One rect per laid-out line in local space, first line on top; GenerateMesh needs one entry
    /// for each line break in modifiedText plus one.
    /// </summary>
    public List<Rect> rects = new List<Rect>();
    /// <summary>
    /// Optional; when set, every corner of every line rect must also pass the mask's Inside test.
    /// </summary>
    public PolygonMask mask;
    private bool ignoreInputRect;
    public bool reduceDoubleLineBreaks;
    /// <summary>
    /// Fraction, clamped to 0..1, taken off the height of an empty line; 0.5 turns a 20-unit blank
    /// line into 10.
    /// </summary>
    public float doubleLineReduction;
    /// <summary>
    /// Text after GetLines swapped spaces for breaks or cut it at the step cap; null when layout
    /// failed or was reset.
    /// </summary>
    public string modifiedText;
    private FontStyle currentStyle;
    private bool _wasReduced;
    private int iterations;
    /// <summary>
    /// Number of lines the current layout may use; GetLines starts it at 1 and raises it as lines
    /// are added or text overflows.
    /// </summary>
    private int maxLines;
    /// <summary>
    /// Reused quad buffer for AddUIVertexQuad, so no array is allocated per glyph.
    /// </summary>
    readonly UIVertex[] m_TempVerts = new UIVertex[4];
    public int currentSize = 10;
    private Color currentColor = Color.white;

    /// <summary>
    /// ParseTags saves the previous value here on each known opening tag and restores it on the
    /// matching closing tag; tags holds open tag names in order.
    /// </summary>
    private Stack<FontStyle> styles = new Stack<FontStyle>();
    private Stack<int> sizes = new Stack<int>();
    private Stack<Color> colors = new Stack<Color>();
    private List<string> tags = new List<string>();

    /// <summary>
    /// True when GetLines had to shrink the font to fit; the setter logs only on a false-to-true
    /// change with debug on.
    /// </summary>
    public bool wasReduced
    {
        get
        {
            return _wasReduced;
        }
        set
        {
            if (value && !wasReduced && debug)
            {
                Debug.Log(this + " reduced", this);
            }
            _wasReduced = value;
        }
    }

    /// <summary>
    /// Editor helper: draws each line rect's outline in world space for one second, cycling through
    /// six colours by line index.
    /// </summary>
    [ContextMenu("Draw Line Rects")]
    void DrawLineRects()
    {
        Color[] colors = { Color.red, Color.blue, Color.green, Color.yellow, Color.cyan, Color.magenta };
        for (int i = 0; i < rects.Count; i++)
        {
            var r = rects[i];
            Vector3 a = new Vector3(r.xMin, r.yMin),
                    b = new Vector3(r.xMax, r.yMin),
                    c = new Vector3(r.xMax, r.yMax),
                    d = new Vector3(r.xMin, r.yMax);
            a = rectTransform.TransformPoint(a);
            b = rectTransform.TransformPoint(b);
            c = rectTransform.TransformPoint(c);
            d = rectTransform.TransformPoint(d);

            Color color = colors[i % colors.Length];
            float time = 1f;
            Debug.DrawLine(a, b, color, time);
            Debug.DrawLine(b, c, color, time);
            Debug.DrawLine(c, d, color, time);
            Debug.DrawLine(d, a, color, time);
        }
    }

    /// <summary>
    /// Runs the layout so rects and maxLines describe the current text before Unity's layout system
    /// reads preferredHeight.
    /// </summary>
    public override void CalculateLayoutInputVertical()
    {
        if (debug)
        {
            Debug.Log(this + " calculeting", this);
        }
        ignoreInputRect = true;
        iterations = 0;
        wasReduced = false;
        modifiedText = null;
        GetLines(text, fontSize, color, fontStyle);
        ignoreInputRect = false;
    }

    public override float preferredHeight
    {
        get
        {
            if (string.IsNullOrEmpty(m_Text))
            {
                return 0;
            }
            if (rects.Count > 0)
            {
                // Span from the top of the first line rect to the bottom of the last.
                float r = rects[0].yMax - rects[rects.Count - 1].yMin;
                // Missing lines are estimated as last height times lineSpacing plus 3 each; a
                // 20-high last line, lineSpacing 1 and two missing lines add 46.
                if (maxLines > rects.Count)
                {
                    Debug.Log(maxLines + ", " + rects.Count);
                    r += (rects[rects.Count - 1].height * lineSpacing + 3f) * (maxLines - rects.Count);
                }
                if (debug)
                {
                    Debug.LogError(this + ": " + r + " in " + maxLines + " lines", this);
                }
                return r;
            }
            return 0;
        }
    }

    /// <summary>
    /// True when there are at least two lines and the last one has zero width, as after a trailing
    /// line break.
    /// </summary>
    public bool HasEmptyLine
    {
        get
        {
            if (rects.Count < 2)
            {
                return false;
            }
            return rects[rects.Count - 1].width == 0;
        }
    }

    /// <summary>
    /// Counts zero-width lines other than the last, which come from two line breaks in a row.
    /// </summary>
    public int doubleLineCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < rects.Count - 1; i++)
            {
                if (rects[i].width == 0)
                {
                    count++;
                }
            }
            return count;
        }
    }
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        iterations = 0;
        toFill.Clear();

        if (string.IsNullOrEmpty(m_Text))
        {
            base.OnPopulateMesh(toFill);
            return;
        }
        wasReduced = false;
        int size = fontSize;
        // Best fit starts at the largest allowed size and GetLines steps it down until the text
        // fits.
        if (resizeTextForBestFit)
        {
            size = resizeTextMaxSize;
        }
        // If layout fails the mesh stays empty, since toFill was already cleared.
        if (GetLines(text, size, color, fontStyle))
        {
            GenerateMesh(toFill, modifiedText);
        }
    }

    /// <summary>
    /// Clears layout results so the next rebuild starts from the original text.
    /// </summary>
    public override void SetAllDirty()
    {
        iterations = 0;
        modifiedText = null;
        wasReduced = false;
        base.SetAllDirty();
    }

    private void GenerateMesh(VertexHelper toFill, string currentText)
    {
        toFill.Clear();
        styles.Clear();
        sizes.Clear();
        colors.Clear();
        tags.Clear();

        CharacterInfo characterInfo = new CharacterInfo();
        int rectIndex = 0;
        // Gap between line height and ascent, scaled to currentSize, the size GetLines ended with;
        // it lifts the pen from each line rect's bottom edge.
        float ascentDelta = (font.lineHeight - font.ascent) * currentSize / font.lineHeight;
        Vector2 position = Vector2.zero;
        if (rects.Count > 0)
        {
            position = rects[rectIndex].position;
        }
        position.y += ascentDelta;
        for (int iter = 0; iter < currentText.Length; iter++)
        {
            char letter = currentText[iter];
            if (supportRichText)
            {
                // Tags are skipped; they only change the current style, colour and size for later
                // glyphs.
                int index = ParseTags(currentText, iter);
                if (index != iter)
                {
                    iter = index;
                    continue;
                }
            }
            if (letter == '\n')
            {
                // Each break moves the pen to the next line rect, relying on GetLines having made
                // one rect per break.
                position = rects[++rectIndex].position;
                position.y += ascentDelta;
                continue;
            }

            // The glyph must be in the font texture before its info and UVs can be read.
            font.RequestCharactersInTexture(new string(letter, 1), currentSize, currentStyle);
            bool found = font.GetCharacterInfo(letter, out characterInfo, currentSize, currentStyle);

            // Corners run clockwise from top-left, offset from the pen by the glyph's bounds.
            m_TempVerts[0].position = position + new Vector2(characterInfo.minX, characterInfo.maxY);
            m_TempVerts[1].position = position + new Vector2(characterInfo.maxX, characterInfo.maxY);
            m_TempVerts[2].position = position + new Vector2(characterInfo.maxX, characterInfo.minY);
            m_TempVerts[3].position = position + new Vector2(characterInfo.minX, characterInfo.minY);

            m_TempVerts[0].uv0 = characterInfo.uvTopLeft;
            m_TempVerts[1].uv0 = characterInfo.uvTopRight;
            m_TempVerts[2].uv0 = characterInfo.uvBottomRight;
            m_TempVerts[3].uv0 = characterInfo.uvBottomLeft;

            m_TempVerts[0].color = currentColor;
            m_TempVerts[1].color = currentColor;
            m_TempVerts[2].color = currentColor;
            m_TempVerts[3].color = currentColor;
            toFill.AddUIVertexQuad(m_TempVerts);

            position += new Vector2(characterInfo.advance, 0);
        }
    }

    /// <summary>
    /// Lays out text at the given size and returns false only when it cannot fit even at the
    /// smallest best-fit size. On success rects, maxLines and modifiedText hold the layout. Every
    /// restart resets the tag stacks and the current style, colour and size, since ParseTags must
    /// replay each tag from the start.
    /// </summary>
    private bool GetLines(string text, int fontSize, Color color, FontStyle fontStyle)
    {
        rects.Clear();
        styles.Clear();
        sizes.Clear();
        colors.Clear();
        tags.Clear();

        currentSize = fontSize;
        currentColor = color;
        currentStyle = fontStyle;
        iterations = 0;

        StringBuilder textBuilder = new StringBuilder(text);
        Rect inputRect = rectTransform.rect;
        if (maxSize.y > 0)
        {
            inputRect.height = maxSize.y;
        }
        inputRect.position += rectOffset;
        // The alignment's pivot picks the anchor point: upper centre gives (0.5, 1), so lines hang
        // from the top edge centred on the middle.
        Vector2 normalized = GetTextAnchorPivot(alignment);
        Vector2 position = Vector2.zero;
        position.x = Mathf.Lerp(inputRect.xMin, inputRect.xMax, normalized.x);
        position.y = Mathf.Lerp(inputRect.yMin, inputRect.yMax, normalized.y);
        int start = 0;
        maxLines = 1;
        // Count of extra line steps used to shift the block for the vertical pivot; set on a
        // restart with more lines and lowered by one at each break.
        int m = 0;
        CharacterInfo characterInfo = new CharacterInfo();
        float height = currentSize;
        Rect textRect = new Rect(position, Vector2.zero);

        if (debug)
        {
            Debug.Log("GO " + name + ", " + ignoreInputRect, this);
        }
        for (int i = 0; i < textBuilder.Length; i++)
        {
            // Each pass from the first character has its own cap of steps. The default of 10
            // allows 1000 steps, or 10 with debug on. At the cap, the text is cut at the current
            // index.
            if (++iterations > maxIterations * (debug ? 1 : 100))
            {
                // Keeps the characters before i and closes the current line with its partial rect.
                modifiedText = textBuilder.ToString(0, i);
                rects.Add(textRect);
                return true;
            }

            char letter = textBuilder[i];
            if (supportRichText)
            {
                int index = ParseTags(text, i);
                if (index != i)
                {
                    i = index;
                    continue;
                }
            }

            // A break closes the current line, at least currentSize high, then restacks all
            // finished lines from the bottom up so the first line stays on top.
            if (letter == '\n')
            {
                m = m > 0 ? m - 1 : m;
                textRect.height = Mathf.Max(textRect.height, currentSize);
                rects.Add(textRect);
                // Start of the next line; the space search below never goes before it.
                start = i + 1;
                if (rects.Count >= maxLines)
                {
                    maxLines++;
                }
                if (doubleLineReduction > 0 && textRect.width == 0)
                {
                    Rect last = rects[rects.Count - 1];
                    last.height -= Mathf.Clamp01(doubleLineReduction) * last.height;
                    rects[rects.Count - 1] = last;
                }
                height = textRect.height;
                foreach (var l in rects)
                {
                    height += (l.height + 2) * lineSpacing;
                }
                float vAlignedPos = position.y - height * normalized.y;
                float vOffset = 0;
                for (int r = rects.Count - 1; r >= 0; r--)
                {
                    Rect rect = rects[r];
                    vOffset += (rect.height + 2) * lineSpacing;
                    rect.y = vAlignedPos + vOffset;
                    rects[r] = rect;
                }
                for (int r = 0; r < rects.Count; r++)
                {
                    Rect rect = rects[r];
                    // Raises every line by m line steps scaled by 1 minus pivot y, so a
                    // top-aligned block does not move.
                    rect.y += (currentSize + 2) * lineSpacing * (1 - normalized.y) * m;
                    rects[r] = rect;
                }
                textRect = new Rect(position, Vector2.zero);
                continue;
            }

            font.RequestCharactersInTexture(new string(letter, 1), currentSize, currentStyle);
            bool found = font.GetCharacterInfo(letter, out characterInfo, currentSize, currentStyle);
            // The line grows by the glyph's advance and x is re-anchored each time; with centre
            // alignment a 40-wide line starts 20 left of the anchor.
            textRect.width += characterInfo.advance;
            textRect.height = Mathf.Max(textRect.height, characterInfo.glyphHeight, currentSize);
            textRect.x = position.x - textRect.width * normalized.x;
            height = 0;
            for (int l = 0; l < rects.Count; l++)
            {
                height += (rects[l].height + 2) * lineSpacing;
            }
            // Bottom of the growing line, placed under the finished lines' stacked heights.
            textRect.y = position.y - (textRect.height + height) * normalized.y;
            for (int r = 0; r < m; r++)
            {
                textRect.y += (currentSize + 2) * lineSpacing * (1 - normalized.y);
            }

            // On overflow: allow one more line and restart from the first character, else wrap at
            // a space, else shrink the font.
            if (!IsTextInside(ref inputRect, textRect))
            {
                if (debug)
                {
                    Debug.LogWarning(iterations + ": '" + letter + "', " + i);
                }
                bool canSplitLines = false;
                // When the line count already reaches the allowed count, restart with one more
                // line and m set to the old count.
                if ((rects.Count + 1) >= maxLines)
                {
                    if (debug)
                    {
                        Debug.Log("More lines! " + maxLines);
                    }
                    m = maxLines;
                    maxLines++;
                    i = -1;
                    iterations = 0;
                    start = 0;
                    tags.Clear();
                    colors.Clear();
                    sizes.Clear();
                    styles.Clear();
                    rects.Clear();
                    currentColor = color;
                    currentSize = fontSize;
                    currentStyle = fontStyle;
                    textBuilder = new StringBuilder(text);
                    textRect = new Rect(position, Vector2.zero);
                    continue;
                }
                else
                {
                    // Searches back from the overflowing character to the start of the current
                    // line; the nearest space becomes a break and layout restarts from the first
                    // character with the edited text.
                    for (int si = i; si >= start; si--)
                    {
                        if (textBuilder[si] == ' ')
                        {
                            canSplitLines = true;
                            if (debug)
                            {
                                Debug.Log("Swap at " + si);
                            }
                            textBuilder[si] = '\n';
                            start = 0;
                            i = start - 1;
                            iterations = 0;
                            m = maxLines - 1;
                            tags.Clear();
                            colors.Clear();
                            sizes.Clear();
                            styles.Clear();
                            rects.Clear();
                            currentColor = color;
                            currentSize = fontSize;
                            currentStyle = fontStyle;
                            textRect = new Rect(position, Vector2.zero);
                            break;
                        }
                    }
                }
                if (!canSplitLines)
                {
                    if (resizeTextForBestFit)
                    {
                        // Shrinks one point per recursive call and stops below resizeTextMinSize;
                        // the call rebuilds all state.
                        if ((fontSize = (fontSize - 1)) >= resizeTextMinSize)
                        {
                            wasReduced = true;
                            return GetLines(text, fontSize, color, fontStyle);
                        }
                    }
                    // Without best fit, or past the minimum size, the text is reported and nothing
                    // is drawn.
                    Debug.LogError("Text too big for " + name + "\n" + text, this);
                    modifiedText = null;
                    return false;
                }
                else
                {
                    continue;
                }
            }
        }

        // The last line has no trailing break, so it is added here.
        rects.Add(textRect);

        // Pads with empty lines, each one line height plus 2 lower, until maxLines rects exist.
        if (maxLines > rects.Count)
        {
            while (maxLines > rects.Count)
            {
                textRect.width = 0;
                textRect.x = position.x;
                textRect.y -= textRect.height + 2;
                rects.Add(textRect);
            }
        }
        modifiedText = textBuilder.ToString();
        return true;
    }

    /// <summary>
    /// Checks the candidate line and then each finished line against the layout area.
    /// </summary>
    bool IsTextInside(ref Rect inputRect, Rect r)
    {
        if (!IsRectInside(ref inputRect, r))
        {
            return false;
        }
        for (int i = 0; i < rects.Count; i++)
        {
            if (!IsRectInside(ref inputRect, rects[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Moves the sides and bottom in by 0.01 and the top down by 2, so a rect lying exactly on an
    /// edge still counts as inside.
    /// </summary>
    bool IsRectInside(ref Rect inputRect, Rect r)
    {
        r.x += 0.01f;
        r.y += 0.01f;
        r.width -= 0.02f;
        r.height -= 2.01f;
        bool inside;
        Vector3 a = new Vector3(r.xMin, r.yMin),
                b = new Vector3(r.xMax, r.yMin),
                c = new Vector3(r.xMax, r.yMax),
                d = new Vector3(r.xMin, r.yMax);
        inside = inputRect.Contains(a) && inputRect.Contains(b)
                    && inputRect.Contains(c) && inputRect.Contains(d);
        // With a mask, each corner goes from this text's local space through world space into the
        // mask's local space before its Inside test.
        if (inside && mask)
        {
            a = rectTransform.TransformPoint(a);
            a = mask.rectTransform.InverseTransformPoint(a);
            bool aInside = mask.Inside(a);
            bool bInside = mask.Inside(mask.rectTransform.InverseTransformPoint(rectTransform.TransformPoint(b)));
            bool cInside = mask.Inside(mask.rectTransform.InverseTransformPoint(rectTransform.TransformPoint(c)));
            bool dInside = mask.Inside(mask.rectTransform.InverseTransformPoint(rectTransform.TransformPoint(d)));
            return aInside && bInside && cInside && dInside;
        }
        return inside;
    }

    //https://forum.unity.com/threads/dynamic-rich-text.857951/#post-5900607
    private int ParseTags(string currentText, int i)
    {
        char letter = text[i];

        if (letter == '<')
        {
            string substring = currentText.Substring(i, currentText.Length - i);
            // An opening tag only counts when a closing tag with the same name follows; the
            // optional =value is group 2.
            Match match = Regex.Match(substring, @"^\<(\w+)=?(.*?)\>.*\</\1\>",
                RegexOptions.Singleline);
            if (match.Success)
            {
                string tag = match.Groups[1].Value;
                tags.Add(tag);
                // Known tags save the previous value on their stack; other tag names are still
                // recorded and skipped but change nothing.
                if (tag.Equals("i", StringComparison.InvariantCultureIgnoreCase))
                {
                    styles.Push(currentStyle);
                    currentStyle |= FontStyle.Italic;
                }
                else if (tag.Equals("b", StringComparison.InvariantCultureIgnoreCase))
                {
                    styles.Push(currentStyle);
                    currentStyle |= FontStyle.Bold;
                }
                else if (tag.Equals("color", StringComparison.InvariantCultureIgnoreCase))
                {
                    colors.Push(currentColor);
                    currentColor = GetColor(match.Groups[2].Value);
                }
                else if (tag.Equals("size", StringComparison.InvariantCultureIgnoreCase))
                {
                    sizes.Push(currentSize);
                    currentSize = GetSize(match.Groups[2].Value, currentSize);
                }

                // Skip the tags so that we don't get the tags drawn or get an index out of range error.
                i += match.Groups[0].Value.IndexOf('>');
                // For "<b>hi</b>" at i = 0 the '>' is at offset 2, so 2 is returned and the loop
                // goes on at 'h'.
                return i;
            }

            match = Regex.Match(substring, @"^\</(.*?)\>");
            if (match.Success)
            {
                string tag = match.Groups[1].Value;
                // Closes the most recently opened tag with this exact name; a closing tag with no
                // open match is not skipped and is drawn as text.
                int index = tags.FindLastIndex(str => str == tag);
                if (index >= 0)
                {
                    tags.RemoveAt(index);
                    if (tag.Equals("i", StringComparison.InvariantCultureIgnoreCase) || tag.Equals("b", StringComparison.InvariantCultureIgnoreCase))
                    {
                        currentStyle = styles.Pop();
                    }
                    if (tag.Equals("color", StringComparison.InvariantCultureIgnoreCase))
                    {
                        currentColor = colors.Pop();
                    }
                    if (tag.Equals("size", StringComparison.InvariantCultureIgnoreCase))
                    {
                        currentSize = sizes.Pop();
                    }
                    // Skip the tags so that we don't get the tags drawn or get an index out of range error.
                    i += match.Groups[0].Length - 1;
                    // "</b>" has length 4, so i + 3 points at its '>'.
                    return i;
                }
            }
        }
        return i;
    }

    /// <summary>
    /// Accepts a number, or "larger"/"smaller" for one point above or below the current size;
    /// anything else keeps the current size. "20" gives 20.
    /// </summary>
    static int GetSize(string s, int defaultSize)
    {
        int size = defaultSize;
        if (int.TryParse(s, out size))
        {
            return size;
        }
        if (s.Equals("larger", StringComparison.InvariantCultureIgnoreCase))
        {
            return defaultSize + 1;
        }
        if (s.Equals("smaller", StringComparison.InvariantCultureIgnoreCase))
        {
            return defaultSize - 1;
        }
        return defaultSize;
    }

    /// <summary>
    /// Reads only "#RRGGBB" or "#RRGGBBAA", alpha defaulting to 255; other forms give magenta, and
    /// non-hex digits make byte.Parse throw. "#FF000080" gives red at alpha 128.
    /// </summary>
    static Color GetColor(string s)
    {
        if (s.Length == 7 || s.Length == 9)
        {
            if (s[0] == '#')
            {
                byte a = 255, r, g, b;
                r = byte.Parse(s.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                g = byte.Parse(s.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                b = byte.Parse(s.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
                if (s.Length == 9)
                {
                    a = byte.Parse(s.Substring(7, 2), System.Globalization.NumberStyles.HexNumber);
                }
                return new Color32(r, g, b, a);
            }
        }
        return Color.magenta;
    }
}
