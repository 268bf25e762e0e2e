/// <summary>
/// Unit of a size name's numbers, by digit count (PrintJob.DetectMeasureUnit): fp inches, fq
/// centimetres, fr millimetres. The other names are the same units as other files call them; the
/// print dialog's fit modes (MultiPage, Page, False) share the values.
/// </summary>
public enum MeasureUnit {
    fp, fq, fr,
    Inch = fp, Centimeter = fq, Millimeter = fr, Millimeters = fr,
    MultiPage = fp, Page = fq, False = fr
}
