/// <summary>
/// Plain data holder for one product: a position index, a name, an enabled flag, a quantity, three
/// dimensions and a weight. No setter checks its range, so negative or zero values are stored as
/// given.
/// </summary>
public sealed class ProductSpec
{
    private string name;
    private bool enabled;
    private int quantity;
    private int index;
    private double width;
    private double height;
    private double depth;
    private double weight;

    /// <summary>
    /// Index is taken as the first argument but assigned after the other fields; the order has no
    /// effect, as the setters are independent.
    /// </summary>
    public ProductSpec(int index, string name, bool enabled, int quantity, double width, double height, double depth, double weight)
    {
        Name(name);
        Enabled(enabled);
        Quantity(quantity);
        Index(index);
        Width(width);
        Height(height);
        Depth(depth);
        Weight(weight);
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

    public int Quantity()
    {
        return quantity;
    }

    public void Quantity(int value)
    {
        quantity = value;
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

    public double Depth()
    {
        return depth;
    }

    public void Depth(double value)
    {
        depth = value;
    }

    public double Weight()
    {
        return weight;
    }

    public void Weight(double value)
    {
        weight = value;
    }
}
