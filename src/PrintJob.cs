using System.Collections;

/// <summary>
/// One print session: printer settings, two paper sizes, and the instant and batch queues of
/// PhotoPages.
/// </summary>
public sealed class PrintJob
{
    private string userName;
    private string databaseName;
    private PrintMode mode;
    private DeviceKind deviceKind;
    private string printer;
    private string printerModel;
    private string printerRip;
    private PaperSize2 fullPhoto;
    private PaperSize2 cuttingPhoto;
    private System.Collections.Hashtable instantShots;
    private System.Collections.Hashtable batchShots;
    private PhotoPage instantPage;
    private PhotoPage instantCutPage;
    private PhotoPage batchPage;
    private PhotoPage batchCutPage;
    private PaperSizeInfo paperInfo;
    private MeasureUnit measureUnit;

    public PrintJob(string id, string name, PrintMode mode, DeviceKind deviceKind, string destination, string paperName,
        string printSizeName, PaperSize2 paperSize, PaperSize2 printSize, MeasureUnit measureUnit)
    {
        SetUserName(id);
        SetDatabaseName(name);
        SetMode(mode);
        SetDeviceKind(deviceKind);
        SetPrinter(destination);
        SetPrinterModel(paperName);
        SetPrinterRip(printSizeName);
        SetFullPhoto(paperSize);
        SetCuttingPhoto(printSize);
        SetInstantShots(new Hashtable());//instantaneousform_andlocalization
        SetBatchShots(new Hashtable());//coiled_withoutpositioninformation
        // Paper info is only loaded when the output is a printer; for other device kinds it stays
        // null.
        SetPaperInfo(deviceKind.Equals(DeviceKind.Impresora) ? new PaperSizeInfo(destination, PaperCatalog.axe(destination)) : null);
        SetMeasureUnit(measureUnit);
    }

    //called by UserControl_New_Place() and Place()
    public PrintJob(string id, string name, PrintMode mode, DeviceKind deviceKind, string destination, string paperName,
        string printSizeName, PaperSize2 paperSize, PaperSize2 printSize)
    {
        SetUserName(id);
        SetDatabaseName(name);
        SetMode(mode);
        SetDeviceKind(deviceKind);
        SetPrinter(destination);
        SetPrinterModel(paperName);
        SetPrinterRip(printSizeName);
        SetFullPhoto(paperSize);
        SetCuttingPhoto(printSize);
        SetInstantShots(new Hashtable());//instantaneousform_andlocalization
        SetBatchShots(new Hashtable());//coiled_withoutpositioninformation
        SetPaperInfo(deviceKind.Equals(DeviceKind.Impresora) ? new PaperSizeInfo(destination, PaperCatalog.axe(destination)) : null);            
        // This constructor infers the measure unit from the database name instead of taking it as
        // an argument.
        DetectMeasureUnit();
    }

    public PrintJob()
    {
    }

    public string GetUserName()
    {
        return userName;
    }

    public void SetUserName(string value)
    {
        userName = value;
    }

    public string GetDatabaseName()
    {
        return databaseName;
    }

    public void SetDatabaseName(string value)
    {
        databaseName = value;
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

    public string GetPrinter()
    {
        return printer;
    }

    public void SetPrinter(string value)
    {
        printer = value;
    }

    public string GetPrinterModel()
    {
        return printerModel;
    }

    public void SetPrinterModel(string value)
    {
        printerModel = value;
    }

    public string GetPrinterRip()
    {
        return printerRip;
    }

    public void SetPrinterRip(string value)
    {
        printerRip = value;
    }

    public PaperSize2 GetFullPhoto()
    {
        return fullPhoto;
    }

    public void SetFullPhoto(PaperSize2 value)
    {
        fullPhoto = value;
    }

    public PaperSize2 GetCuttingPhoto()
    {
        return cuttingPhoto;
    }

    public void SetCuttingPhoto(PaperSize2 value)
    {
        cuttingPhoto = value;
    }

    public Hashtable GetInstantShots()
    {
        return instantShots;
    }

    public void SetInstantShots(Hashtable value)
    {
        instantShots = value;
    }

    public Hashtable GetBatchShots()
    {
        return batchShots;
    }

    public void SetBatchShots(Hashtable value)
    {
        batchShots = value;
    }

    public PhotoPage GetInstantPage()
    {
        return instantPage;
    }

    public void SetInstantPage(PhotoPage value)
    {
        instantPage = value;
    }

    public PhotoPage GetInstantCutPage()
    {
        return instantCutPage;
    }

    public void SetInstantCutPage(PhotoPage value)
    {
        instantCutPage = value;
    }

    public PhotoPage GetBatchPage()
    {
        return batchPage;
    }

    public void SetBatchPage(PhotoPage value)
    {
        batchPage = value;
    }

    public PhotoPage GetBatchCutPage()
    {
        return batchCutPage;
    }

    public void SetBatchCutPage(PhotoPage value)
    {
        batchCutPage = value;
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

    // The same members under the names other files call them.
    public string GetKey() => GetUserName();
    public string GetId() => GetUserName();
    public string GetName() => GetDatabaseName();
    public string GetDisplayName() => GetDatabaseName();
    public string GetDestination() => GetPrinter();
    public void SetDestination(string value) => SetPrinter(value);
    public string GetTargetDestination() => GetPrinter();
    public string GetPaperName() => GetPrinterModel();
    public void SetPaperName(string value) => SetPrinterModel(value);
    public string GetOrientation() => GetPrinterModel();
    public PrintMode GetServiceType() => GetMode();
    public DeviceKind GetOutputTarget() => GetDeviceKind();
    public PaperSize2 GetSourceSize() => GetFullPhoto();
    public void SetSourceSize(PaperSize2 value) => SetFullPhoto(value);
    public PaperSize2 GetSizeSelected() => GetFullPhoto();
    public PaperSize2 GetPaperSize() => GetFullPhoto();
    public PaperSize2 GetOutputSize() => GetCuttingPhoto();
    public void SetOutputSize(PaperSize2 value) => SetCuttingPhoto(value);
    public MeasureUnit GetPaperKind() => GetMeasureUnit();
    public Hashtable GetInstantaneaTemplates() => GetInstantShots();
    public void SetInstantaneaTemplates(Hashtable value) => SetInstantShots(value);
    public Hashtable GetLoteTemplates() => GetBatchShots();
    public void SetLoteTemplates(Hashtable value) => SetBatchShots(value);

    /// <summary>Report text of the service: its destination and paper size.</summary>
    public string GetDescription() => GetPrinter() + " " + GetFullPhoto().SizeText();

    /// <summary>
    /// The key is caption plus the fixed flag, so a caption can have one fixed and one non-fixed
    /// page per mode. A repeat key replaces the earlier page. Modes other than these two are
    /// ignored.
    /// </summary>
    public void AddShot(PhotoPage template)
    {
        switch (template.GetMode())
        {
            case PrintMode.Instantanea:
                if (!GetInstantShots().Contains(template.GetCaption() + template.GetIsFixed().ToString()))
                {
                    GetInstantShots().Add(template.GetCaption() + template.GetIsFixed().ToString(), template);
                }
                else
                {
                    GetInstantShots()[template.GetCaption() + template.GetIsFixed().ToString()] = template;
                }
                break;
            case PrintMode.Lote:
                if (!GetBatchShots().Contains(template.GetCaption() + template.GetIsFixed().ToString()))
                {
                    GetBatchShots().Add(template.GetCaption() + template.GetIsFixed().ToString(), template);
                }
                else
                {
                    GetBatchShots()[template.GetCaption() + template.GetIsFixed().ToString()] = template;
                }
                break;
        }
    }

    /// <summary>
    /// When several pages share a fixed flag, the last one in hashtable enumeration order wins.
    /// </summary>
    public void SortInstant()
    {
        if (GetInstantShots() == null || GetInstantShots().Count <= 0)
        {
            return;
        }

        foreach (PhotoPage template in GetInstantShots().Values)
        {
            if (template.GetIsFixed())
            {
                SetInstantCutPage(template);
            }
            else
            {
                SetInstantPage(template);
            }
        }
    }

    public void SortBatch()
    {
        if (GetBatchShots() == null || GetBatchShots().Count <= 0)
        {
            return;
        }

        foreach (PhotoPage template in GetBatchShots().Values)
        {
            if (template.GetIsFixed())
            {
                SetBatchCutPage(template);
            }
            else
            {
                SetBatchPage(template);
            }
        }

    }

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
    /// First looks for an "xx", "yy" or "zz" token bounded by separators. Failing that, it reads
    /// the digit count around an 'x' as in "10x15" or "10 x 15". The default unit is fp.
    /// </summary>
    private void DetectMeasureUnit()
    {
        int position;
        // Scanning stops one short of the end, so every two-character substring stays in range.
        // Names shorter than 2 characters skip this loop.
        for (position = 0; position < GetDatabaseName().Length - 1; position++)
        {
            string token = GetDatabaseName().Substring(position, 2);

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

        for (int i = 1; i < GetDatabaseName().Length - 1; i++)
        {
            if (GetDatabaseName()[i] == 'x')
            {
                if (GetDatabaseName()[i - 1] == ' ' && GetDatabaseName()[i + 1] == ' ')
                {
                    // Checking i-2 and i+2 can go out of range at the edges; the empty catch turns
                    // that into "no match" and scanning continues.
                    try { if (IsDigit(GetDatabaseName()[i - 2]) && IsDigit(GetDatabaseName()[i + 2])) { ApplyQuantity(i, 1); return; } } catch { }
                }
                else if (IsDigit(GetDatabaseName()[i - 1]) && IsDigit(GetDatabaseName()[i + 1]))
                {
                    ApplyQuantity(i, 0);
                    return;
                }
            }
        }

        SetMeasureUnit(MeasureUnit.fp);
    }

    /// <summary>
    /// The unit comes from the smaller digit run on either side of the 'x', e.g. "10x150" gives 2
    /// digits, which is fq. Runs of more than 3 digits fall back to fp.
    /// </summary>
    private void ApplyQuantity(int xPosition, int gap)
    {
        int right = 0, left = 0;

        for (int i = xPosition + 1 + gap; i < GetDatabaseName().Length; i++)
        {
            if (!IsDigit(GetDatabaseName()[i]))
            {
                break;
            }

            right++;
        }

        for (int ii = xPosition - 1 - gap; ii >= 0; ii--)
        {
            if (!IsDigit(GetDatabaseName()[ii]))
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

        switch (quantity)
        {
            case 1: SetMeasureUnit(MeasureUnit.fp); break;
            case 2: SetMeasureUnit(MeasureUnit.fq); break;
            case 3: SetMeasureUnit(MeasureUnit.fr); break;
           
            default: SetMeasureUnit(MeasureUnit.fp); break;
        }
    }

    /// <summary>
    /// A token must have a space or ')' before it, or sit at the start, and a space after it, or
    /// sit at the end.
    /// </summary>
    private bool HasSeparators(int position)
    {
        if (position != 0)
        {
            if (GetDatabaseName()[position - 1] != ' ' && GetDatabaseName()[position - 1] != ')')
            {
                return false;
            }
        }

        if (position != GetDatabaseName().Length - 2)
        {
            if (GetDatabaseName()[position + 2] != ' ')
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Only ASCII 0-9 count as digits; char.IsDigit would also accept other Unicode digits.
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
