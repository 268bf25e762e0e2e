/// <summary>
/// Plain data holder for one template area: a position index, a name, an enabled flag, a number,
/// two sizes and an x and y position. No setter checks its range, so negative or zero values are
/// stored as given.
/// </summary>
public sealed class ProductSpec
{
    private string name;
    private bool enabled;
    private int number;
    private int index;
    private double width;
    private double height;
    private double x;
    private double y;

    /// <summary>
    /// Index is taken as the first argument but assigned fourth; the order has no
    /// effect, as the setters are independent.
    /// </summary>
    public ProductSpec(int index, string name, bool enabled, int number, double width, double height, double x, double y)
    {
        Name(name);
        Enabled(enabled);
        Number(number);
        Index(index);
        Width(width);
        Height(height);
        X(x);
        Y(y);
    }

    public string Name()
    {
        return name;
    }

    public void Name(string value)
    {
        name = value;
    }

    public bool Enabled()
    {
        return enabled;
    }

    public void Enabled(bool value)
    {
        enabled = value;
    }

    public int Number()
    {
        return number;
    }

    public void Number(int value)
    {
        number = value;
    }

    public int Index()
    {
        return index;
    }

    public void Index(int value)
    {
        index = value;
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

    public double X()
    {
        return x;
    }

    public void X(double value)
    {
        x = value;
    }

    public double Y()
    {
        return y;
    }

    public void Y(double value)
    {
        y = value;
    }
}
