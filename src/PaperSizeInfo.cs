/*
 * Captures a printer's name, default paper size and supported sizes once, at construction. It then
 * answers lookups by exact, case-sensitive paper name against that stored collection.
 * FindPaperSize falls back to the default size, while the two formatters return an empty string
 * when no name matches.
 */
using System;
using System.Drawing.Printing;

public sealed class PaperSizeInfo
{
    #region Getters && Setters
    private string _printerName;
    private PaperSize _paperSize;
    private PrinterSettings.PaperSizeCollection _paperSizes;
    #endregion

    #region Constructor
    /// <summary>
    /// Constructor de la clase PaperSizeInfo
    /// </summary>
    public PaperSizeInfo(string printerName, PrinterSettings printer)
    {
        this.SetPrinterName(printerName);
        // A null default is replaced by an empty PaperSize, so the constructor never stores null
        // there.
        this.SetPaperSize(printer.DefaultPageSettings.PaperSize ?? new PaperSize());
        this.SetPaperSizes(printer.PaperSizes);
    }
    #endregion

    #region Auxiliares Getters && Setters
    public string GetPrinterName() => _printerName;
    public void SetPrinterName(string value) => _printerName = value;
    /// Devolvemos la estructura del tamaño del papel seleccionado
    public PaperSize GetPaperSize() => _paperSize;
    internal void SetPaperSize(PaperSize value) => _paperSize = value;
    public PrinterSettings.PaperSizeCollection GetPaperSizes() => _paperSizes;
    public void SetPaperSizes(PrinterSettings.PaperSizeCollection value) => _paperSizes = value;

    public PaperSize FindPaperSize(string paperName)
    {
        foreach(PaperSize item in GetPaperSizes())
        {
            if (item.PaperName.Equals(paperName))
            {
                return item;
            }
        }
        // When no name matches, the printer's default size is returned rather than null.
        return GetPaperSize();
    }
    #endregion

    #region GetPaperSie
    /// <summary>
    /// Buscar el paperSize en las estructuras
    /// </summary>
    /// <param name="paperName">Separamos Ancho x Alto</param>
    /// <returns>Vuelve en string</returns>
    internal string GetPaperDimensionsMm(string paperName)
    {
        foreach (PaperSize item in GetPaperSizes())
        {
            if (item.PaperName.Equals(paperName))
            {
                // Raw hundredths of an inch become millimetres, rounded to two decimals and then
                // to whole numbers: 827 by 1169 gives "210 x 297 mm".
                return Math.Round(MeasureConverter.HundredthsInchToMm(item.Width)).ToString() + " x " + Math.Round(MeasureConverter.HundredthsInchToMm(item.Height)).ToString() + " mm";
            }
        }
        return string.Empty;
    }

    internal string GetPaperDimensionsInUnit(string paperName, MeasureUnit unit)
    {
        foreach (PaperSize item in GetPaperSizes())
        {
            if (item.PaperName.Equals(paperName))
            {
                // Raw values go through ConvertUnitToCm, so with Inch a width of 827 yields 210
                // (827 × 0.254 = 210.058). The text ends in " mm" for every unit.
                return Math.Round(MeasureConverter.ConvertUnitToCm(item.Width, unit)).ToString() + " x " + Math.Round(MeasureConverter.ConvertUnitToCm(item.Height, unit)).ToString() + " mm";
            }
        }
        return string.Empty;
    }
}
#endregion
