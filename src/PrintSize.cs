/*
 * Parses a print-size label into width, height and unit, and derives pixel sizes, aspect ratio and
 * display sizes. The one-argument constructor runs the full chain. ParseDimensions splits the text
 * on 'x', DetectUnit picks one of two unit strings, and pixels come from millimetres at 96 dpi.
 * UpdateDisplaySize then fills the display sizes. The three-argument constructor stores only text,
 * width and height, leaving the unit null and the derived values at zero.
 */
using System;
using System.Linq;

public sealed class PrintSize
{
    private string sizeText;
    private double width;
    private double height;
    private string unit;
    private int widthPixels;
    private int heightPixels;
    private double ratio;
    private double displayHeight;
    private double displayWidth;

    public PrintSize(string text)
    {
        SizeText(text);
        // Returns {0, 0} when the text cannot be parsed, so the steps below still run.
        double[] dimensions = ParseDimensions(SizeText());
        Width(dimensions[0]);
        Height(dimensions[1]);
        Unit(DetectUnit(SizeText()));
        // The multiplier is 96/25.4 pixels per millimetre. For example, 15 in the first unit
        // becomes 150 mm, and round(566.93) gives 567 pixels.
        WidthPixels((int)Math.Round(ToMillimeters(Width()) * 3.7795275590551185));
        HeightPixels((int)Math.Round(ToMillimeters(Height()) * 3.7795275590551185));
        // Long side over short side, so 10x15 and 15x10 both give 1.5. A {0, 0} parse gives 0/0 =
        // NaN rather than an exception.
        Ratio(Width() > Height() ? Width() / Height() : Height() / Width());
        UpdateDisplaySize();
    }

    public PrintSize(string text, double width, double height)
    {
        SizeText(text);
        Width(width);
        Height(height);
    }

    public string SizeText()
    {
        return sizeText;
    }

    public void SizeText(string value)
    {
        sizeText = value;
    }

    public double Width()
    {
        return width;
    }

    public void Width(double value)
    {
        width = value;
    }

    public double Height()
    {
        return height;
    }

    public void Height(double value)
    {
        height = value;
    }

    public string Unit()
    {
        return unit;
    }

    public void Unit(string value)
    {
        unit = value;
    }

    public int WidthPixels()
    {
        return widthPixels;
    }

    public void WidthPixels(int value)
    {
        widthPixels = value;
    }

    public int HeightPixels()
    {
        return heightPixels;
    }

    public void HeightPixels(int value)
    {
        heightPixels = value;
    }

    public double Ratio()
    {
        return ratio;
    }

    public void Ratio(double value)
    {
        ratio = value;
    }

    public double DisplayHeight()
    {
        return displayHeight;
    }

    public void DisplayHeight(double value)
    {
        displayHeight = value;
    }

    public double DisplayWidth()
    {
        return displayWidth;
    }

    public void DisplayWidth(double value)
    {
        displayWidth = value;
    }

    private string DetectUnit(string text)
    {
        // Checked in order, so text containing both unit strings gets the first. Text containing
        // neither is logged and treated as the first unit.
        if (text.Contains(StringResources.Get(-108804889)))
        {
            return StringResources.Get(-108804889);
        }
        if (text.Contains(StringResources.Get(-108804884)))
        {
            return StringResources.Get(-108804884);
        }
        AppHelper.LogInfo(StringResources.Get(-108804875) + text, this);
        return StringResources.Get(-108804889);
    }

    private double ToMillimeters(double value)
    {
        // Only the first unit string is scaled by 10; any other unit is taken as millimetres
        // already.
        if (Unit() == StringResources.Get(-108804889))
        {
            return 10d * value;
        }
        return value;
    }

    public double[] ParseDimensions(string text)
    {
        // Removes one marker string and splits on lowercase 'x' only, so "10x15" gives "10" and
        // "15". Parts beyond the second are ignored.
        string[] parts = text.Replace(StringResources.Get(-108799485), string.Empty).Split(new char[] { 'x' });
        double[] result = null;
        try
        {
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = RemoveBracketedText(parts[i]);
            }
            // If fewer than two parts exist or both parsers fail, the result is {0, 0}. The
            // fallback sees the parts already stripped by the loop.
            result = new double[] { double.Parse(parts[0]), double.Parse(parts[1]) };
        }
        catch (Exception)
        {
            try
            {
                result = new double[] { MeasureConverter.ParseNumber(parts[0]), MeasureConverter.ParseNumber(parts[1]) };
            }
            catch (Exception)
            {
                result = new double[2];
            }
        }
        return result;
    }

    private string RemoveBracketedText(string text)
    {
        // Removes the span from the first opening marker to the first closing marker, both
        // included. With the markers at positions 3 and 7, five characters go. A missing marker,
        // or a closing marker before the opening one, leaves the text unchanged.
        int start = text.IndexOf(StringResources.Get(-108804983));
        int length = text.IndexOf(StringResources.Get(-108804975)) - start + 1;
        if (start < 0 || length <= 0)
        {
            return text;
        }
        // Replace removes every copy of that span, not only the first.
        text = text.Replace(text.Substring(start, length), string.Empty);
        return text;
    }

    private void UpdateDisplaySize()
    {
        // The first unit truncates to whole numbers, so 15.7 becomes 15. The second divides by
        // ten, so 150 becomes 15.
        if (Unit() == StringResources.Get(-108804889))
        {
            DisplayWidth((int)Width());
            DisplayHeight((int)Height());
        }
        else if (Unit() == StringResources.Get(-108804884))
        {
            DisplayWidth(Width() / 10d);
            DisplayHeight(Height() / 10d);
        }
    }

    public override string ToString()
    {
        // A label with no '(' gets a suffix appended, while one that has it is returned unchanged.
        if (!SizeText().Contains('('))
        {
            return SizeText() + StringResources.Get(-108804967);
        }
        return SizeText();
    }
}
