using System.Collections.Generic;
using System.Drawing.Printing;

/// <summary>
/// The printers installed on this machine and their papers, read from System.Drawing.Printing.
/// </summary>
public static class PaperCatalog
{
    /// <summary>Settings of the printer with this name.</summary>
    public static PrinterSettings GetPrinterSettings(string printerName)
    {
        return new PrinterSettings { PrinterName = printerName };
    }

    public static PaperSizeInfo GetPrinter(string printerName)
    {
        return new PaperSizeInfo(printerName, GetPrinterSettings(printerName));
    }

    public static IEnumerable<PaperSizeInfo> GetInstalledPrinters()
    {
        List<PaperSizeInfo> printers = new List<PaperSizeInfo>();
        foreach (string printerName in PrinterSettings.InstalledPrinters)
        {
            printers.Add(GetPrinter(printerName));
        }
        return printers;
    }

    /// <summary>The printer's paper of this name, or its default paper when it has none so named.</summary>
    public static PaperSize GetPaperSize(PrinterSettings printer, string paperName)
    {
        return new PaperSizeInfo(printer.PrinterName, printer).FindPaperSize(paperName);
    }

    /// <summary>The printer's highest resolution, or its default one when it lists none.</summary>
    public static PrinterResolution GetPrinterResolution(PrinterSettings printer)
    {
        PrinterResolution best = null;
        foreach (PrinterResolution resolution in printer.PrinterResolutions)
        {
            if (best == null || resolution.X * resolution.Y > best.X * best.Y)
            {
                best = resolution;
            }
        }
        return best ?? printer.DefaultPageSettings.PrinterResolution;
    }
}
