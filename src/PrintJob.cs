/*
 * Holds the settings of one output destination of a given DeviceKind, together with the page
 * templates it can print. Templates arrive through AddTemplate and go into one of two hashtables
 * chosen by PrintMode. SortInstant and SortBatch then copy from each table into the portrait and
 * landscape page fields, so they must run after the templates are added for those fields to
 * reflect them. The constructors take every setting directly and build PaperSizeInfo only for
 * printers. They either take a MeasureUnit or, in the shorter form, infer one from the name
 * through DetectMeasureUnit, ApplyQuantity, HasSeparators and IsDigit.
 */
using System.Collections;

public sealed class PrintJob
{
    private string id;
    private string name;
    private PrintMode mode;
    private DeviceKind deviceKind;
    private string destination;
    private string paperName;
    private string printSizeName;
    private PrintSize paperSize;
    private PrintSize printSize;
    private System.Collections.Hashtable instantTemplates;
    private System.Collections.Hashtable batchTemplates;
    private PhotoPage instantPortraitPage;
    private PhotoPage instantLandscapePage;
    private PhotoPage batchPortraitPage;
    private PhotoPage batchLandscapePage;
    private PaperSizeInfo paperInfo;
    private MeasureUnit measureUnit;

    public PrintJob(string id, string name, PrintMode mode, DeviceKind deviceKind, string destination, string paperName,
        string printSizeName, PrintSize paperSize, PrintSize printSize, MeasureUnit measureUnit)
    {
        SetId(id);
        SetName(name);
        SetMode(mode);
        SetDeviceKind(deviceKind);
        SetDestination(destination);
        SetPaperName(paperName);
        SetPrintSizeName(printSizeName);
        SetPaperSize(paperSize);
        SetPrintSize(printSize);
        SetInstantTemplates(new Hashtable());
        SetBatchTemplates(new Hashtable());
        // Printer settings are looked up by destination only for DeviceKind.Impresora; every other
        // kind keeps a null PaperSizeInfo.
        SetPaperInfo(deviceKind.Equals(DeviceKind.Impresora) ? new PaperSizeInfo(destination, PaperCatalog.GetPrinterSettings(destination)) : null);
        SetMeasureUnit(measureUnit);
    }

    public PrintJob(string id, string name, PrintMode mode, DeviceKind deviceKind, string destination, string paperName,
        string printSizeName, PrintSize paperSize, PrintSize printSize)
    {
        SetId(id);
        // DetectMeasureUnit reads this name at the end of the constructor, so it must be set
        // first; a null name makes that call throw.
        SetName(name);
        SetMode(mode);
        SetDeviceKind(deviceKind);
        SetDestination(destination);
        SetPaperName(paperName);
        SetPrintSizeName(printSizeName);
        SetPaperSize(paperSize);
        SetPrintSize(printSize);
        SetInstantTemplates(new Hashtable());
        SetBatchTemplates(new Hashtable());
        SetPaperInfo(deviceKind.Equals(DeviceKind.Impresora) ? new PaperSizeInfo(destination, PaperCatalog.GetPrinterSettings(destination)) : null);            
        // This constructor infers the measure unit from the name instead of taking it as
        // an argument.
        DetectMeasureUnit();
    }

    /// <summary>
    /// Leaves every field at its default, including null template tables. SortInstant and SortBatch
    /// return early on those, but AddTemplate would throw.
    /// </summary>
    public PrintJob()
    {
    }

    public string GetId()
    {
        return id;
    }

    public void SetId(string value)
    {
        id = value;
    }

    public string GetName()
    {
        return name;
    }

    public void SetName(string value)
    {
        name = value;
    }

    public PrintMode GetMode()
    {
        return mode;
    }

    public void SetMode(PrintMode value)
    {
        mode = value;
    }


    public DeviceKind GetDeviceKind()
    {
        return deviceKind;
    }

    public void SetDeviceKind(DeviceKind value)
    {
        deviceKind = value;
    }

    public string GetDestination()
    {
        return destination;
    }

    public void SetDestination(string value)
    {
        destination = value;
    }

    public string GetPaperName()
    {
        return paperName;
    }

    public void SetPaperName(string value)
    {
        paperName = value;
    }

    public string GetPrintSizeName()
    {
        return printSizeName;
    }

    public void SetPrintSizeName(string value)
    {
        printSizeName = value;
    }

    public PrintSize GetPaperSize()
    {
        return paperSize;
    }

    public void SetPaperSize(PrintSize value)
    {
        paperSize = value;
    }

    public PrintSize GetPrintSize()
    {
        return printSize;
    }

    public void SetPrintSize(PrintSize value)
    {
        printSize = value;
    }

    public Hashtable GetInstantTemplates()
    {
        return instantTemplates;
    }

    public void SetInstantTemplates(Hashtable value)
    {
        instantTemplates = value;
    }

    public Hashtable GetBatchTemplates()
    {
        return batchTemplates;
    }

    public void SetBatchTemplates(Hashtable value)
    {
        batchTemplates = value;
    }

    public PhotoPage GetInstantPortraitPage()
    {
        return instantPortraitPage;
    }

    public void SetInstantPortraitPage(PhotoPage value)
    {
        instantPortraitPage = value;
    }

    public PhotoPage GetInstantLandscapePage()
    {
        return instantLandscapePage;
    }

    public void SetInstantLandscapePage(PhotoPage value)
    {
        instantLandscapePage = value;
    }

    public PhotoPage GetBatchPortraitPage()
    {
        return batchPortraitPage;
    }

    public void SetBatchPortraitPage(PhotoPage value)
    {
        batchPortraitPage = value;
    }

    public PhotoPage GetBatchLandscapePage()
    {
        return batchLandscapePage;
    }

    public void SetBatchLandscapePage(PhotoPage value)
    {
        batchLandscapePage = value;
    }

    public PaperSizeInfo GetPaperInfo()
    {
        return paperInfo;
    }

    public void SetPaperInfo(PaperSizeInfo value)
    {
        paperInfo = value;
    }

    public MeasureUnit GetMeasureUnit()
    {
        return measureUnit;
    }

    public void SetMeasureUnit(MeasureUnit value)
    {
        measureUnit = value;
    }

    /// <summary>Report text of the service: its destination and paper size.</summary>
    public string GetDescription() => GetDestination() + " " + GetPaperSize().SizeText();

    /// <summary>
    /// The key is caption plus the landscape flag, so a caption can have one landscape and one portrait
    /// page per mode. A repeat key replaces the earlier page. Modes other than these two are
    /// ignored.
    /// </summary>
    public void AddTemplate(PhotoPage template)
    {
        switch (template.GetMode())
        {
            case PrintMode.Instantanea:
                // For example, caption "A" gives the key "ATrue" on a landscape page and "AFalse"
                // on a portrait page, from bool.ToString().
                if (!GetInstantTemplates().Contains(template.GetCaption() + template.GetIsLandscape().ToString()))
                {
                    GetInstantTemplates().Add(template.GetCaption() + template.GetIsLandscape().ToString(), template);
                }
                else
                {
                    GetInstantTemplates()[template.GetCaption() + template.GetIsLandscape().ToString()] = template;
                }
                break;
            case PrintMode.Lote:
                if (!GetBatchTemplates().Contains(template.GetCaption() + template.GetIsLandscape().ToString()))
                {
                    GetBatchTemplates().Add(template.GetCaption() + template.GetIsLandscape().ToString(), template);
                }
                else
                {
                    GetBatchTemplates()[template.GetCaption() + template.GetIsLandscape().ToString()] = template;
                }
                break;
        }
    }

    /// <summary>
    /// When several pages share a landscape flag, the last one in hashtable enumeration order wins.
    /// </summary>
    public void SortInstant()
    {
        // A null table (from the parameterless constructor) or an empty one leaves the current
        // page fields unchanged.
        if (GetInstantTemplates() == null || GetInstantTemplates().Count <= 0)
        {
            return;
        }

        // Each template overwrites the field for its own orientation, so an orientation with no
        // template keeps its earlier value.
        foreach (PhotoPage template in GetInstantTemplates().Values)
        {
            if (template.GetIsLandscape())
            {
                SetInstantLandscapePage(template);
            }
            else
            {
                SetInstantPortraitPage(template);
            }
        }
    }

    public void SortBatch()
    {
        if (GetBatchTemplates() == null || GetBatchTemplates().Count <= 0)
        {
            return;
        }

        // Same selection as SortInstant, applied to the batch table and the batch page fields.
        foreach (PhotoPage template in GetBatchTemplates().Values)
        {
            if (template.GetIsLandscape())
            {
                SetBatchLandscapePage(template);
            }
            else
            {
                SetBatchPortraitPage(template);
            }
        }

    }

    /// <summary>
    /// Returns a fixed string for each of the two kinds handled, and an empty string for any other
    /// kind.
    /// </summary>
    public string GetPrinterName()
    {
        switch (GetDeviceKind())
        {
            case DeviceKind.Impresora:
                return "gerenciador";
            case DeviceKind.Carpeta:
                return "compartilhada";
        }

        return string.Empty;
    }

    /// <summary>
    /// Makes two passes over the name: first for a two-letter unit token standing on its own, then
    /// for a digits-x-digits size. If neither is found, fp is set. For example, "Foto 10x15" has no
    /// token, so the second pass finds the 'x' with digits on both sides and calls ApplyQuantity
    /// with gap 0.
    /// </summary>
    private void DetectMeasureUnit()
    {
        int position;
        // Every two-character window is tested left to right, and the first token that
        // HasSeparators accepts decides; for example, "A yy B" sets fq. The bound Length - 1 keeps
        // Substring in range, and an empty name skips the loop.
        for (position = 0; position < GetName().Length - 1; position++)
        {
            string token = GetName().Substring(position, 2);

            switch(token){
                case "xx":
                if (HasSeparators(position))
                {//has a valid quantity in left and right side
                    SetMeasureUnit(MeasureUnit.fr);
                    return;
                }
                break;
                case "yy":
                if (HasSeparators(position))
                {//has a valid quantity in left and right side
                    SetMeasureUnit(MeasureUnit.fq);
                    return;
                }
                break;
                case "zz":
                if (HasSeparators(position))
                {//has a valid quantity in left and right side
                    SetMeasureUnit(MeasureUnit.fp);
                    return;
                }
                break;
            }
         }

        // i starts at 1 and stops before the last character, so name[i - 1] and name[i + 1] always
        // exist.
        for (int i = 1; i < GetName().Length - 1; i++)
        {
            if (GetName()[i] == 'x')
            {
                if (GetName()[i - 1] == ' ' && GetName()[i + 1] == ' ')
                {
                    // The spaced form " x " needs digits two places away. Near either end of the
                    // name that index throws, and the empty catch treats it as no match. A failed
                    // spaced form does not fall back to the adjacent-digit test; the scan simply
                    // moves on.
                    try { if (IsDigit(GetName()[i - 2]) && IsDigit(GetName()[i + 2])) { ApplyQuantity(i, 1); return; } } catch { }
                }
                else if (IsDigit(GetName()[i - 1]) && IsDigit(GetName()[i + 1]))
                {
                    ApplyQuantity(i, 0);
                    return;
                }
            }
        }

        // A name with no token and no size pattern defaults to fp.
        SetMeasureUnit(MeasureUnit.fp);
    }

    /// <summary>
    /// Counts consecutive digits on each side of the 'x', skipping gap characters, and maps the
    /// smaller count to a unit. For example, "Foto 10x15" with xPosition 7 and gap 0 has right "15"
    /// = 2 and left "10" = 2, giving fq. "9 x 13" with gap 1 has left 1 and right 2, giving fp.
    /// </summary>
    private void ApplyQuantity(int xPosition, int gap)
    {
        int right = 0, left = 0;

        for (int i = xPosition + 1 + gap; i < GetName().Length; i++)
        {
            if (!IsDigit(GetName()[i]))
            {
                break;
            }

            right++;
        }

        for (int ii = xPosition - 1 - gap; ii >= 0; ii--)
        {
            if (!IsDigit(GetName()[ii]))
            {
                break;
            }

            left++;
        }

        int quantity = 0;

        if (right < left)
        {
            quantity = right;
        }
        else
        {
            quantity = left;
        }

        // A count of 0, or more than 3, falls to the default fp.
        switch (quantity)
        {
            case 1: SetMeasureUnit(MeasureUnit.fp); break;
            case 2: SetMeasureUnit(MeasureUnit.fq); break;
            case 3: SetMeasureUnit(MeasureUnit.fr); break;
           
            default: SetMeasureUnit(MeasureUnit.fp); break;
        }
    }

    /// <summary>
    /// Accepts the two-character token at position when the character before it is a space or ')'
    /// (or the token starts the name), and the character after it is a space (or the token ends the
    /// name). For example, "A xx B" passes and "Axx B" fails.
    /// </summary>
    private bool HasSeparators(int position)
    {
        if (position != 0)
        {
            if (GetName()[position - 1] != ' ' && GetName()[position - 1] != ')')
            {
                return false;
            }
        }

        // position + 2 is the first character after the token. This check is skipped when the
        // token is the last two characters, which keeps the index in range.
        if (position != GetName().Length - 2)
        {
            if (GetName()[position + 2] != ' ')
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Accepts only the ASCII digits '0' to '9', which is narrower than char.IsDigit, since that
    /// also accepts other Unicode decimal digits.
    /// </summary>
    private bool IsDigit(char character)
    {
        if (character == '0' ||
            character == '1' ||
            character == '2' ||
            character == '3' ||
            character == '4' ||
            character == '5' ||
            character == '6' ||
            character == '7' ||
            character == '8' ||
            character == '9')
            return true;

        return false;
    }
}
