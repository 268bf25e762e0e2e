/*
 * Stateless numeric helpers for layout work. They convert printer units, take percentages, pull a
 * number out of free text, and fit, centre or rescale rectangles and ProductSpec bounds between
 * two sizes. Only RandomInt touches shared state, a single Random. The spec-based methods read
 * position and size through ProductSpec calls and start from the order X, Y, Height, Width.
 */
using System;
using System.Drawing;
using System.Globalization;

public sealed class MeasureConverter
{
    #region HundredthsInchToMm: Método que devuelve el valor en Milímetros - CHECK
    /// <summary>
    /// Método que devuelve el valor en Milímetros
    /// </summary>
    /// <param name="hundredthsInch">Valor en centésimas de pulgada</param>
    /// <returns>En Milímetros</returns>
    public static double HundredthsInchToMm(double hundredthsInch)
    {
        var inches = hundredthsInch * 0.01;             //Convierte en Pulgadas
        var centimeters = inches * 2.54;                //Convierte en Centímetros
        var result = Math.Round((centimeters * 10), 2); //Convierte en Milímetros con dos decimales

        return result;
    }
    #endregion

    #region PercentOf: Obtiene el porcentaje de lo que selecciona el usuario - CHECK
    public static int PercentOf(int percentage, int value)
    {
        // Dividing as double keeps the fraction until the final cast, which truncates toward zero:
        // 25 percent of 10 is 2.5 and returns 2.
        var result = (int)(((double)percentage / 100) * value);
        return result;
    }
    #endregion

    #region ParseNumber: Lista un número en un string - CHECK
    /// <summary>
    /// Collects the first run of digits and turns both '.' and ',' into a decimal point. Leading
    /// text is skipped, and collection stops at the first other character once something has been
    /// gathered, so "Size 12,5 cm" yields 12.5.
    /// </summary>
    public static double ParseNumber(string text)
    {
        var digits = string.Empty;

        foreach (var item in text)
        {
            if (Char.IsDigit(item)) { digits += item.ToString(); }
            else if (item.Equals('.') || item.Equals(','))
            {
                digits += ".";
            }
            else if (digits != string.Empty) { break; }
        }
        // double.Parse throws FormatException when nothing was collected, or when two separators
        // were kept, as when "1.234,5" becomes "1.234.5".
        return double.Parse(digits, CultureInfo.InvariantCulture);
    }
    #endregion

    #region Proporciones y rectángulos
    public static double ScaleValue(double value, double factor, double divisor)
    {
        return value * factor / divisor;
    }

    /// <summary>
    /// Returns the largest rectangle with the ratioWidth:ratioHeight shape that fits in width by
    /// height, centred. For 200 by 100 at 1:1, both candidates clamp to 100, giving (50, 0, 100,
    /// 100).
    /// </summary>
    public static Rectangle FitRectangleCentered(double width, double height, double ratioWidth, double ratioHeight)
    {
        double newWidth = Math.Min(width, (double)(int)(height * ratioWidth / ratioHeight));
        double newHeight = Math.Min(height, (double)(int)(width * ratioHeight / ratioWidth));
        double x = (width - newWidth) / 2d;
        double y = (height - newHeight) / 2d;
        return new Rectangle((int)x, (int)y, (int)newWidth, (int)newHeight);
    }

    public static Rectangle ScaleRectangle(Rectangle source, Rectangle reference)
    {
        // Width and height clamp the source to the reference aspect, and X and Y are only ever
        // reduced. Source (10, 20, 400, 400) with a 400 by 300 reference gives (10, 15, 400, 300).
        // The products are formed in int before the double cast.
        int width = Math.Min(source.Width, (int)((double)(source.Height * reference.Width) / (double)reference.Height));
        int height = Math.Min(source.Height, (int)((double)(source.Width * reference.Height) / (double)reference.Width));
        int x = Math.Min(source.X, (int)((double)(source.X * reference.Width) / (double)reference.Height));
        int y = Math.Min(source.Y, (int)((double)(source.Y * reference.Height) / (double)reference.Width));
        return new Rectangle(x, y, width, height);
    }

    public static Rectangle ComputeScaledRectangle(PhotoPage page, ProductSpec spec, Rectangle bounds)
    {
        // The horizontal factor bounds.Width / GetCellWidth() scales X and spec.Height(), which
        // becomes the rectangle's width. The vertical factor scales Y and spec.Width(), which
        // becomes its height.
        return new Rectangle((int)(bounds.Width / page.GetCellWidth() * spec.X()),
            (int)(bounds.Height / page.GetCellHeight() * spec.Y()),
            (int)(bounds.Width / page.GetCellWidth() * spec.Height()),
            (int)(bounds.Height / page.GetCellHeight() * spec.Width()));
    }

    public static double[] ScaleBounds(ProductSpec spec, double targetWidth, double targetHeight, double sourceWidth, double sourceHeight)
    {
        double[] values = new double[] { spec.X(), spec.Y(), spec.Height(), spec.Width() };
        // Scaling applies only when both dimensions differ; if just one matches, all four values
        // come back unscaled. Example: X 10 with target width 200 and source width 100 becomes 20.
        if (sourceWidth != targetWidth && sourceHeight != targetHeight)
        {
            values = new double[]
            {
                Math.Round(values[0] * targetWidth / sourceWidth, 2),
                Math.Round(values[1] * targetHeight / sourceHeight, 2),
                Math.Round(values[2] * targetWidth / sourceWidth, 2),
                Math.Round(values[3] * targetHeight / sourceHeight, 2)
            };
        }
        return values;
    }

    /// <summary>
    /// Unscaled, both branches return X, Y, Height, Width. When scaling, the rotated branch swaps X
    /// and Y. The other branch also swaps Height and Width and divides horizontal values by source
    /// height and vertical ones by source width.
    /// </summary>
    public static double[] ScaleBoundsRotated(bool rotated, ProductSpec spec, double targetWidth, double targetHeight, double sourceWidth, double sourceHeight)
    {
        double[] values = null;
        if (rotated)
        {
            values = new double[] { spec.X(), spec.Y(), spec.Height(), spec.Width() };
            if (sourceWidth != targetWidth && sourceHeight != targetHeight)
            {
                values = new double[]
                {
                    Math.Round(values[1] * targetWidth / sourceWidth, 2),
                    Math.Round(values[0] * targetHeight / sourceHeight, 2),
                    Math.Round(values[2] * targetWidth / sourceWidth, 2),
                    Math.Round(values[3] * targetHeight / sourceHeight, 2)
                };
            }
        }
        else
        {
            values = new double[] { spec.X(), spec.Y(), spec.Height(), spec.Width() };
            if (sourceWidth != targetWidth && sourceHeight != targetHeight)
            {
                values = new double[]
                {
                    Math.Round(values[1] * targetWidth / sourceHeight, 2),
                    Math.Round(values[0] * targetHeight / sourceWidth, 2),
                    Math.Round(values[3] * targetWidth / sourceHeight, 2),
                    Math.Round(values[2] * targetHeight / sourceWidth, 2)
                };
            }
        }
        return values;
    }
    #endregion

    #region Auxiliares
    private static readonly Random random = new Random();

    /// <summary>
    /// max is exclusive, as with Random.Next, so (1, 4) returns 1, 2 or 3.
    /// </summary>
    public static int RandomInt(int min, int max)
    {
        return random.Next(min, max);
    }

    public static double ApplyPercent(double value, int percent)
    {
        // Negative values pass through unchanged; otherwise 80 at 25 percent returns 20.
        if (value < 0d)
        {
            return value;
        }
        return value * percent / 100d;
    }

    public static double ConvertUnitToCm(double value, MeasureUnit unit)
    {
        // Inch multiplies by 0.254, Millimeter divides by 10, and any other unit returns the value
        // as given.
        if (unit == MeasureUnit.Inch)
        {
            return value * 0.254;
        }
        if (unit == MeasureUnit.Millimeter)
        {
            return value / 10d;
        }
        return value;
    }

    internal static Rectangle PadRectangle(Rectangle outer, Rectangle inner)
    {
        // The gap is halved in integer arithmetic before widening, so an odd gap of 21 gives 10.
        // inner is a struct copy, so only the returned value carries the offset and growth.
        double dx = (outer.Width - inner.Width) / 2;
        double dy = (outer.Height - inner.Height) / 2;
        inner.X += (int)dx;
        inner.Y += (int)dy;
        inner.Width += (int)dx;
        inner.Height += (int)dy;
        return inner;
    }
    #endregion
}
