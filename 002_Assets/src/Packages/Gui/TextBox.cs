using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// A box of text in a sprite font: lays its text out in lines (wrapped at the box's width when
/// WordWrap is on, aligned in the box) and reveals it character by character. FontSize is the
/// height of a line in the box's units. The text may colour parts with &lt;color=...&gt;...&lt;/color&gt;
/// (#rrggbb, #rrggbbaa or a colour name); a colour still open at the end of a text goes on in
/// the next text given to the box, until ResetColor. The box is a MonoBox: its Width and Height
/// lay the text out again.
/// </summary>
public class TextBox : MonoBox
{
    /// <summary>
    /// Group 1 holds an opening tag's colour value. A closing tag has no group.
    /// </summary>
    private static readonly Regex Tag = new Regex("<color=([^>]*)>|</color>");

    private readonly List<Line> lines = new List<Line>();
    /// <summary>
    /// endColors and startColors are stacks of open colours: endColors at the end of the last
    /// layout, startColors at the start of the current text.
    /// </summary>
    private List<Color> endColors = new List<Color>();
    private List<Color> startColors = new List<Color>();
    private bool colorsReset;
    private int characterCount;
    private Color color = Color.white;
    private SpriteFont font;
    private float fontSize = 16;
    private HorizontalAlignment horizontalAlignment;
    private float lineSpacing = 1;
    private string text = string.Empty;
    private VerticalAlignment verticalAlignment;
    private int visibleCount;
    private bool wordWrap;

    /// <summary>
    /// The world rectangle outside of which the text is not drawn (none: all of it is).
    /// </summary>
    public Rect? ClipRect { get; set; }

    public Color Color
    {
        get { return color; }
        set { color = value; Layout(); }
    }

    public float FontSize
    {
        get { return fontSize; }
        set { fontSize = value; Layout(); }
    }

    public HorizontalAlignment HorizontalAlignment
    {
        get { return horizontalAlignment; }
        set { horizontalAlignment = value; Layout(); }
    }

    /// <summary>
    /// The lines as laid out: their rectangles in the box (y down from its top-left) and their
    /// runs of one colour.
    /// </summary>
    public IList<Line> Lines
    {
        get { return lines.AsReadOnly(); }
    }

    /// <summary>
    /// The distance between two lines, as a factor of the font size.
    /// </summary>
    public float LineSpacing
    {
        get { return lineSpacing; }
        set { lineSpacing = value; Layout(); }
    }

    public string Text
    {
        get { return text; }
        set
        {
            text = value ?? string.Empty;
            // A new text starts with the colours still open at the end of the previous one. Layout
            // copies startColors, so relaying out the same text always gives the same colours.
            startColors = colorsReset ? new List<Color>() : endColors;
            colorsReset = false;
            Layout();
            // A new text shows in full. Call Hide to reveal it from the start.
            visibleCount = characterCount;
        }
    }

    /// <summary>
    /// The height of the laid out text.
    /// </summary>
    public float TextHeight
    {
        get { return lines.Count * LineAdvance; }
    }

    public VerticalAlignment VerticalAlignment
    {
        get { return verticalAlignment; }
        set { verticalAlignment = value; Layout(); }
    }

    /// <summary>
    /// The characters revealed so far, without markup, line by line.
    /// </summary>
    public string VisibleText
    {
        get
        {
            var visible = new StringBuilder();
            // visibleCount counts characters without markup or line breaks. Example: with lines
            // "ab" and "cd" and 3 visible, this gives "ab\nc".
            int left = visibleCount;
            for (int i = 0; i < lines.Count; i++)
            {
                string shown = lines[i].Text.Substring(0, Mathf.Min(left, lines[i].Text.Length));
                visible.Append(i > 0 ? "\n" + shown : shown);
                left -= shown.Length;
            }
            return visible.ToString();
        }
    }

    public bool WordWrap
    {
        get { return wordWrap; }
        set { wordWrap = value; Layout(); }
    }

    private float LineAdvance
    {
        get { return fontSize * lineSpacing; }
    }

    // Static Methods ------------------------------------------------------

    public static TextBox Create(SpriteFont font, bool interactive)
    {
        var textBox = new GameObject("TextBox").AddComponent<TextBox>();
        textBox.font = font;
        textBox.Interactive = interactive;
        return textBox;
    }

    // Public Methods ------------------------------------------------------

    /// <summary>
    /// Reveals one more character; true once the whole text shows.
    /// </summary>
    public bool Advance()
    {
        if (visibleCount < characterCount)
        {
            visibleCount++;
        }
        return visibleCount >= characterCount;
    }

    public void Hide()
    {
        visibleCount = 0;
    }

    /// <summary>
    /// Forgets the colour left open by the texts given so far.
    /// </summary>
    public void ResetColor()
    {
        colorsReset = true;
    }

    public void Show()
    {
        visibleCount = characterCount;
    }

    public List<string> WrapAndPaginate(string textToWrap)
    {
        float lineHeight;
        return WrapAndPaginate(textToWrap, out lineHeight);
    }

    /// <summary>
    /// Wraps the text at the box's width and cuts it into pages of as many lines as the box's
    /// height holds (at least one). Each page is its lines joined by new lines, markup kept.
    /// </summary>
    public List<string> WrapAndPaginate(string textToWrap, out float lineHeight)
    {
        lineHeight = LineAdvance;

        var pages = new List<string>();
        if (string.IsNullOrEmpty(textToWrap))
        {
            return pages;
        }

        List<string> wrapped = Wrap(textToWrap, Width);
        // Example: Height 100 with lineHeight 16 gives 6 lines per page. The 0.001 keeps an exact
        // fit such as 48 / 16 from losing a line to float error. If lineHeight is not positive,
        // every line goes on one page.
        int perPage = lineHeight > 0 ? Mathf.Max(1, (int) Mathf.Floor((Height + 0.001f) / lineHeight)) : wrapped.Count;
        for (int first = 0; first < wrapped.Count; first += perPage)
        {
            pages.Add(string.Join("\n", wrapped.GetRange(first, Mathf.Min(perPage, wrapped.Count - first)).ToArray()));
        }
        return pages;
    }

    // Protected Methods ---------------------------------------------------

    protected override void OnSizeChanged()
    {
        Layout();
    }

    // Private Methods -----------------------------------------------------

    private void Layout()
    {
        lines.Clear();
        characterCount = 0;

        if (font == null)
        {
            return;
        }

        // Without wrapping, lines break only at new lines.
        List<string> rawLines = wordWrap ? Wrap(text, Width) : new List<string>(text.SplitNewLines());
        var colors = new List<Color>(startColors);
        // The alignment's numeric value over 2 is the share of spare height placed above the text.
        // Example: Height 100 and 3 lines of 20 leave 40 spare, so value 1 starts at 20.
        float top = (Height - rawLines.Count * LineAdvance) * ((int) verticalAlignment / 2.0f);

        for (int i = 0; i < rawLines.Count; i++)
        {
            var line = new Line();
            int at = 0;
            // The colour stack runs across lines, so a colour opened on one line colours the
            // following lines until it is closed. A closing tag on an empty stack is ignored.
            foreach (Match tag in Tag.Matches(rawLines[i]))
            {
                AddRun(line, rawLines[i].Substring(at, tag.Index - at), colors);
                at = tag.Index + tag.Length;
                if (tag.Groups[1].Success)
                {
                    colors.Add(ParseColor(tag.Groups[1].Value));
                }
                else if (colors.Count > 0)
                {
                    colors.RemoveAt(colors.Count - 1);
                }
            }
            AddRun(line, rawLines[i].Substring(at), colors);

            float lineWidth = Measure(line.Text);
            line.Bounds = new Rect((Width - lineWidth) * ((int) horizontalAlignment / 2.0f), top + i * LineAdvance, lineWidth, LineAdvance);
            lines.Add(line);
            characterCount += line.Text.Length;
        }

        endColors = colors;
        // Keeps the revealed count within the text after a relayout shrinks it.
        visibleCount = Mathf.Min(visibleCount, characterCount);
    }

    private void AddRun(Line line, string runText, List<Color> colors)
    {
        if (runText.Length > 0)
        {
            // With no open colour, the box colour is used with alpha 1, so the box's alpha is
            // applied exactly once, by the multiplication below.
            Color runColor = colors.Count > 0 ? colors[colors.Count - 1] : new Color(color.r, color.g, color.b);
            line.Runs.Add(new Run(runText, new Color(runColor.r, runColor.g, runColor.b, runColor.a * color.a)));
        }
    }

    // The width of a text without its markup.
    private float Measure(string raw)
    {
        float advance = 0;
        foreach (char character in Tag.Replace(raw, string.Empty))
        {
            advance += font.GetAdvance(character);
        }
        // Font advances are scaled so that one font line height equals fontSize. Example: a
        // LineHeight of 32 with a fontSize of 16 halves every advance.
        return advance * fontSize / font.LineHeight;
    }

    // Breaks the text into lines no wider than the width: at new lines, at spaces between words,
    // and inside a word wider than a line. The spaces where a line breaks are dropped.
    private List<string> Wrap(string raw, float maxWidth)
    {
        var result = new List<string>();

        foreach (string paragraph in raw.SplitNewLines())
        {
            var line = new StringBuilder();
            float lineWidth = 0;

            foreach (Match token in Regex.Matches(paragraph, "[ \\t]+|[^ \\t]+"))
            {
                string piece = token.Value;
                float pieceWidth = Measure(piece);

                // Spaces never cause a break. Trailing spaces are trimmed where a line ends.
                if (char.IsWhiteSpace(piece[0]))
                {
                    line.Append(piece);
                    lineWidth += pieceWidth;
                    continue;
                }

                // A line holding only spaces never breaks before a word, so a long word doesn't
                // leave an empty line behind it.
                if (line.ToString().Trim().Length > 0 && lineWidth + pieceWidth > maxWidth)
                {
                    result.Add(line.ToString().TrimEnd());
                    line.Length = 0;
                }

                // A word wider than a line is cut into pieces. A single visible character is kept
                // whole even when too wide, which keeps this loop finite.
                while (Measure(line + piece) > maxWidth && Tag.Replace(piece, string.Empty).Length > 1)
                {
                    int cut = FittingLength(line.ToString(), piece, maxWidth);
                    result.Add(line + piece.Substring(0, cut));
                    line.Length = 0;
                    piece = piece.Substring(cut);
                }

                line.Append(piece);
                // Measured again because the piece may have been cut above.
                lineWidth = Measure(line.ToString());
            }

            result.Add(line.ToString().TrimEnd());
        }

        return result;
    }

    // How many characters of the word fit after the line (at least one visible one; markup
    // doesn't count and is never cut).
    private int FittingLength(string line, string word, float maxWidth)
    {
        int cut = 0;
        bool anyVisible = false;
        while (cut < word.Length)
        {
            Match tag = Tag.Match(word, cut);
            // A tag starting at cut is stepped over whole. A one-character step means a visible
            // character, which includes a '<' that begins no tag.
            int next = tag.Success && tag.Index == cut ? cut + tag.Length : cut + 1;
            bool visible = next == cut + 1;
            // The first visible character is always taken, so every cut moves forward.
            if (visible && anyVisible && Measure(line + word.Substring(0, next)) > maxWidth)
            {
                break;
            }
            anyVisible |= visible;
            cut = next;
        }
        return cut;
    }

    private static Color ParseColor(string value)
    {
        // Quotes are stripped so that both color="#ff0000" and color=#ff0000 work.
        value = value.Trim('"', '\'');
        uint rgba;
        if (value.StartsWith("#") && (value.Length == 7 || value.Length == 9)
            && uint.TryParse(value.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgba))
        {
            if (value.Length == 7)
            {
                // "#rrggbb" gets full alpha. Example: "#ff8000" becomes 0xff8000ff, which is (255,
                // 128, 0, 255). Malformed hex and unknown names give white.
                rgba = (rgba << 8) | 0xff;
            }
            return new Color32((byte) (rgba >> 24), (byte) (rgba >> 16), (byte) (rgba >> 8), (byte) rgba);
        }

        switch (value.ToLowerInvariant())
        {
            case "black": return Color.black;
            case "red": return Color.red;
            case "green": return Color.green;
            case "yellow": return Color.yellow;
            case "grey": case "gray": return Color.grey;
            default: return Color.white;
        }
    }

    /// <summary>
    /// A line of the laid out text.
    /// </summary>
    public class Line
    {
        public Line()
        {
            Runs = new List<Run>();
        }

        public Rect Bounds { get; set; }

        public List<Run> Runs { get; private set; }

        public string Text
        {
            get
            {
                var plain = new StringBuilder();
                foreach (Run run in Runs)
                {
                    plain.Append(run.Text);
                }
                return plain.ToString();
            }
        }
    }

    /// <summary>
    /// A piece of a line in one colour.
    /// </summary>
    public class Run
    {
        public Run(string text, Color color)
        {
            Text = text;
            Color = color;
        }

        public Color Color { get; private set; }

        public string Text { get; private set; }
    }
}
