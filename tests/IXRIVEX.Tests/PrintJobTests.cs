/*
 * Checks that the nine-argument PrintJob constructor picks the measure unit from the job's name.
 * Only the name differs between the three jobs, so the name alone must decide between centimetres,
 * millimetres and fp.
 */
using Xunit;

public class PrintJobTests
{
    private static PrintJob FolderJob(string name)
    {
        return new PrintJob("id", name, PrintMode.Instantanea, DeviceKind.Carpeta, "dest", "paper", "paper", new PrintSize(name), new PrintSize(name));
    }

    [Fact]
    public void NineArgumentConstructorDetectsTheUnitFromTheName()
    {
        Assert.Equal(MeasureUnit.Centimeter, FolderJob("10x15").GetMeasureUnit());
        Assert.Equal(MeasureUnit.Millimeter, FolderJob("100x150").GetMeasureUnit());
        Assert.Equal(MeasureUnit.fp, FolderJob("Foto").GetMeasureUnit());
    }
}
