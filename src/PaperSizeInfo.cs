using System;
using System.Drawing.Printing;

public sealed class PaperSizeInfo
{
    #region Getters && Setters
    private string _pdfpath;
    private PaperSize _paperSize;
    private PrinterSettings.PaperSizeCollection _paperSizes;
    #endregion

    #region Constructor
    /// <summary>
    /// Constructor de la clase PaperSizeInfo
    /// </summary>
    public PaperSizeInfo(string fileBrowse, PrinterSettings printer)
    {
        this.SetPrinterName(fileBrowse);
        this.SetPaperSize(printer.DefaultPageSettings.PaperSize ?? new PaperSize());
        this.SetPaperSizes(printer.PaperSizes);
    }
    #endregion

    #region Auxiliares Getters && Setters
    public string GetPrinterName() => _pdfpath;
    public void SetPrinterName(string value) => _pdfpath = value;
    /// Devolvemos la estructura del tamaño del papel seleccionado
    public PaperSize GetPaperSize() => _paperSize;
    internal void SetPaperSize(PaperSize value) => _paperSize = value;
    public PrinterSettings.PaperSizeCollection GetPaperSizes() => _paperSizes;
    public void SetPaperSizes(PrinterSettings.PaperSizeCollection value) => _paperSizes = value;

    public PaperSize FindPaperSize(string tipo)
    {
        foreach(PaperSize item in GetPaperSizes())
        {
            if (item.PaperName.Equals(tipo))
            {
                return item;
            }
        }
        return GetPaperSize();
    }
    #endregion

    #region GetPaperSie
    /// <summary>
    /// Buscar el paperSize en las estructuras
    /// </summary>
    /// <param name="tipo">Separamos Ancho x Alto</param>
    /// <returns>Vuelve en string</returns>
    internal string GetPaperDimensionsMm(string tipo)
    {
        foreach (PaperSize item in GetPaperSizes())
        {
            if (item.PaperName.Equals(tipo))
            {
                return Math.Round(MeasureConverter.HundredthsInchToMm((double)item.Width)).ToString() + " x " + Math.Round(MeasureConverter.HundredthsInchToMm((double)item.Height)).ToString() + " mm";
            }
        }
        return string.Empty;
    }

    internal string GetPaperDimensionsInUnit(string tipo, MeasureUnit unidad)
    {
        foreach (PaperSize item in GetPaperSizes())
        {
            if (item.PaperName.Equals(tipo))
            {
                return Math.Round(MeasureConverter.ConvertUnitToCm((double)item.Width, unidad)).ToString() + " x " + Math.Round(MeasureConverter.ConvertUnitToCm((double)item.Height, unidad)).ToString() + " mm";
            }
        }
        return string.Empty;
    }
}
#endregion
