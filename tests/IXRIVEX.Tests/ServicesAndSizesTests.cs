/*
 * Covers parsing and conversion: how PrintJob picks a unit from its name, how PrintSize reads a
 * size text, and the round trip of enum texts through AppHelper. It also checks MeasureConverter
 * helpers and LayoutStore's private area scaling, which is reached by reflection.
 */
using Xunit;

public class ServicesAndSizesTests
{
    private static MeasureUnit UnitOf(string name)
    {
        // Only the name varies; this job uses Lote mode, unlike the job in PrintJobTests.
        return new PrintJob("id", name, PrintMode.Lote, DeviceKind.Carpeta, "dest", "paper", "paper", new PrintSize(name), new PrintSize(name)).GetMeasureUnit();
    }

    [Fact]
    public void UnitTokensAndSpacedSizesChooseTheUnit()
    {
        Assert.Equal(MeasureUnit.Millimeter, UnitOf("foto xx 2"));
        Assert.Equal(MeasureUnit.Centimeter, UnitOf("(a)yy"));
        // A unit token outranks the size numbers: "zz foto 100x150" gives inches, although 100x150
        // alone gives millimetres.
        Assert.Equal(MeasureUnit.Inch, UnitOf("zz foto 100x150"));
        // A token glued to other letters is no token.
        Assert.Equal(MeasureUnit.Millimeter, UnitOf("fotoxx 100x150"));
        // Spaces around the x still give a size, so "10 x 15" is read as centimetres. Four-digit
        // sizes such as 1000x1500 fall back to fp.
        Assert.Equal(MeasureUnit.Centimeter, UnitOf("foto 10 x 15"));
        Assert.Equal(MeasureUnit.fp, UnitOf("1000x1500"));
    }

    [Fact]
    public void PaperSizeParsesItsTextIntoSizePixelsAndRatio()
    {
        PrintSize portrait = new PrintSize("10x15");
        Assert.Equal(10, portrait.Width());
        Assert.Equal(15, portrait.Height());
        // These values fit centimetres at 96 pixels per inch: 10 / 2.54 × 96 ≈ 377.95, which
        // rounds to 378, and 15 cm gives 566.9, which rounds to 567.
        Assert.Equal(378, portrait.WidthPixels());
        Assert.Equal(567, portrait.HeightPixels());
        Assert.Equal(1.5, portrait.Ratio());
        // The ratio is the long side over the short side, so portrait and landscape papers give
        // the same 1.5.
        Assert.Equal(1.5, new PrintSize("15x10").Ratio());

        // A text with no numbers yields zero width and zero height.
        PrintSize none = new PrintSize("sin medidas");
        Assert.Equal(0, none.Width());
        Assert.Equal(0, none.Height());
    }

    [Fact]
    public void StoredEnumTextsReadBackAsTheSameValues()
    {
        // LayoutStore writes a service's unit and mode with StringType and reads them back with
        // the Parse members; the settings keep the language the same way.
        foreach (MeasureUnit unit in System.Enum.GetValues(typeof(MeasureUnit)))
            Assert.Equal(unit, AppHelper.ParseMeasureUnit(AppHelper.StringType(unit)));
        foreach (PrintMode mode in System.Enum.GetValues(typeof(PrintMode)))
            Assert.Equal(mode, AppHelper.ParsePrintMode(AppHelper.StringType(mode).ToLower()));
        Assert.Equal(Language.Deutsch, AppHelper.ParseLanguage(AppHelper.StringType(Language.Deutsch)));
        // Unknown or empty texts give fallbacks: "7" gives fp, and empty texts give Instantanea
        // and Espanyol.
        Assert.Equal(MeasureUnit.fp, AppHelper.ParseMeasureUnit("7"));
        Assert.Equal(PrintMode.Instantanea, AppHelper.ParsePrintMode(""));
        Assert.Equal(Language.Espanyol, AppHelper.ParseLanguage(string.Empty));
    }

    [Fact]
    public void MeasureConverterConvertsParsesAndCentres()
    {
        // 400 hundredths of an inch is 4 inches, and 4 × 25.4 gives 101.6 mm.
        Assert.Equal(101.6, MeasureConverter.HundredthsInchToMm(400));
        // The comma is read as the decimal mark, and the trailing unit text is ignored.
        Assert.Equal(10.5, MeasureConverter.ParseNumber("10,5 cm"));
        // A 3:2 rectangle in 200 x 100 is limited by the height, so it is 150 x 100, centred at x
        // = (200 − 150) / 2 = 25.
        Assert.Equal(new System.Drawing.Rectangle(25, 0, 150, 100), MeasureConverter.FitRectangleCentered(200, 100, 3, 2));
        Assert.Equal(100d, MeasureConverter.ApplyPercent(200d, 50));
    }

    [Fact]
    public void ATemplateAreaIsScaledOnTheOneSideWhereThePaperDiffers()
    {
        // A 100 x 150 template area read onto 100 x 300 paper (ReadArea is private).
        System.Xml.XmlElement node = new System.Xml.XmlDocument().CreateElement("area");
        // All four area attributes are set to 10; their names come from the string resources.
        foreach (int id in new[] { -108805566, -108805558, -108805550, -108805530 })
            node.SetAttribute(StringResources.Get(id), "10");
        object store = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(LayoutStore));
        object area = typeof(LayoutStore).GetMethod("ReadArea", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(store, new object[] { true, node, 100d, 300d, 100d, 150d });

        // The paper is twice the template's height and equal in width, so two of the four 10s
        // double to 20 and two stay at 10.
        Assert.Equal(new double[] { 10, 20, 10, 20 }, (double[])area);
    }
}
