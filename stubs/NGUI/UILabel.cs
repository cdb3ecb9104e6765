// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using System.Text;
using UnityEngine;

/// <summary>A text widget. It keeps its text and colours and, as its overflow says, sizes itself to the text.</summary>
public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField] private string mText = "";
    [SerializeField] private int mFontSize = 16;
    [SerializeField] private Overflow mOverflow = Overflow.ShrinkContent;

    public Color effectColor = Color.black;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
    public int spacingY = 0;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            ProcessText();
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set
        {
            mFontSize = value < 1 ? 1 : value;
            ProcessText();
        }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set
        {
            mOverflow = value;
            ProcessText();
        }
    }

    public override int width
    {
        get { return mWidth; }
        set
        {
            base.width = value;
            ProcessText();
        }
    }

    /// <summary>The text as shown: encoding symbols stripped and, unless the label grows sideways, wrapped at its width.</summary>
    public string processedText
    {
        get
        {
            string plain = NGUIText.StripSymbols(mText);
            return mOverflow == Overflow.ResizeFreely ? plain : NGUIText.Wrap(plain, mFontSize, mWidth);
        }
    }

    /// <summary>The size the shown text takes, in pixels.</summary>
    public Vector2 printedSize
    {
        get { return NGUIText.CalculatePrintedSize(processedText, mFontSize, spacingY); }
    }

    private void ProcessText()
    {
        if (mOverflow == Overflow.ResizeFreely)
        {
            Vector2 size = printedSize;
            mWidth = Mathf.Max(2, Mathf.CeilToInt(size.x));
            mHeight = Mathf.Max(2, Mathf.CeilToInt(size.y));
        }
        else if (mOverflow == Overflow.ResizeHeight)
        {
            mHeight = Mathf.Max(2, Mathf.CeilToInt(printedSize.y));
        }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        ProcessText();
    }
}

/// <summary>Text measuring for labels: every glyph is fontSize high, CJK glyphs fontSize wide and others half that.</summary>
public static class NGUIText
{
    /// <summary>Settings WrapText reads, as NGUI's label code leaves them (0 width: no wrapping).</summary>
    public static int fontSize = 16;
    public static float rectWidth = 0f;
    public static float rectHeight = 0f;
    public static int maxLines = 0;

    public static float GlyphWidth(char c, int size)
    {
        return c >= 0x2E80 ? size : size * 0.5f;
    }

    public static Vector2 CalculatePrintedSize(string text, int size, int spacingY)
    {
        if (string.IsNullOrEmpty(text))
        {
            return Vector2.zero;
        }
        string[] lines = text.Split('\n');
        float w = 0f;
        foreach (string line in lines)
        {
            float lw = 0f;
            foreach (char c in line)
            {
                lw += GlyphWidth(c, size);
            }
            w = Mathf.Max(w, lw);
        }
        return new Vector2(w, lines.Length * size + (lines.Length - 1) * spacingY);
    }

    /// <summary>Breaks lines (at spaces where it can) so none is wider than width; width 0 or less leaves the text as it is.</summary>
    public static string Wrap(string text, int size, float width)
    {
        if (string.IsNullOrEmpty(text) || width <= 0f)
        {
            return text ?? "";
        }
        StringBuilder sb = new StringBuilder();
        string[] lines = text.Split('\n');
        for (int li = 0; li < lines.Length; ++li)
        {
            if (li > 0)
            {
                sb.Append('\n');
            }
            string line = lines[li];
            int start = 0;
            while (start < line.Length)
            {
                float lw = 0f;
                int end = start;
                int lastSpace = -1;
                while (end < line.Length)
                {
                    float gw = GlyphWidth(line[end], size);
                    if (lw + gw > width && end > start)
                    {
                        break;
                    }
                    if (line[end] == ' ')
                    {
                        lastSpace = end;
                    }
                    lw += gw;
                    ++end;
                }
                if (end < line.Length && lastSpace > start)
                {
                    end = lastSpace + 1;
                }
                sb.Append(line.Substring(start, end - start).TrimEnd(' '));
                if (end < line.Length)
                {
                    sb.Append('\n');
                }
                start = end;
            }
        }
        return sb.ToString();
    }

    /// <summary>Wraps text with the current settings; false when it needs more lines than the settings allow.</summary>
    public static bool WrapText(string text, out string finalText)
    {
        finalText = Wrap(text, fontSize, rectWidth);
        int lines = finalText.Split('\n').Length;
        if (maxLines > 0 && lines > maxLines)
        {
            return false;
        }
        if (rectHeight > 0f && lines * fontSize > rectHeight)
        {
            return false;
        }
        return true;
    }

    /// <summary>Removes NGUI's encoding symbols: [rrggbb], [rrggbbaa], [-], [b] [i] [u] [s] [sub] [sup] [c] [url=...] and their closings.</summary>
    public static string StripSymbols(string text)
    {
        if (string.IsNullOrEmpty(text) || text.IndexOf('[') < 0)
        {
            return text ?? "";
        }
        StringBuilder sb = new StringBuilder(text.Length);
        int i = 0;
        while (i < text.Length)
        {
            if (text[i] == '[')
            {
                int close = text.IndexOf(']', i + 1);
                if (close > i && IsSymbol(text.Substring(i + 1, close - i - 1)))
                {
                    i = close + 1;
                    continue;
                }
            }
            sb.Append(text[i]);
            ++i;
        }
        return sb.ToString();
    }

    private static bool IsSymbol(string s)
    {
        switch (s)
        {
            case "-":
            case "b": case "/b":
            case "i": case "/i":
            case "u": case "/u":
            case "s": case "/s":
            case "c": case "/c":
            case "sub": case "/sub":
            case "sup": case "/sup":
            case "/url":
                return true;
        }
        if (s.StartsWith("url="))
        {
            return true;
        }
        if (s.Length != 6 && s.Length != 8)
        {
            return false;
        }
        foreach (char c in s)
        {
            if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F')))
            {
                return false;
            }
        }
        return true;
    }
}
