/*
 * Stores print page layouts, paper sizes and application settings as XML files in the
 * configuration folder, and writes one layout report per presentation session. The single instance
 * builds the file paths in its constructor and creates any missing pages, templates or sizes file
 * with default content. Page entries are edited by loading the pages file into the shared document
 * field, changing it and saving it back. The rectangles for each page come from the templates file
 * and the paper dimensions, and are read back into the job from that same in-memory document. Each
 * load replaces the shared document, so the order of calls decides which file later steps read or
 * change. Pages and sizes are cached in Hashtables after their first read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using IXRIVEX.Auxiliar.Controllers;

/// <summary>
/// Sealed, with a private constructor and one static instance, so every caller shares the same
/// paths, caches and working document.
/// </summary>
sealed class LayoutStore
{
    private string rootName = StringResources.Get(-108802303);
    /// <summary>
    /// Replaced by AppHelper.ConfigFolder in the constructor, so this initial value is never used
    /// to build a path.
    /// </summary>
    private string baseFolder = StringResources.Get(-108802283);
    private string currentDirectory = Environment.CurrentDirectory;
    private string pagesFilePath, templatesFilePath, sizesFilePath;
    /// <summary>
    /// The file names are joined to the folder by plain string concatenation, so any separator has
    /// to come from the folder or the name value itself.
    /// </summary>
    private string templatesFileName = StringResources.Get(-108802269);
    private string pagesFileName = StringResources.Get(-108805946);
    private string sizesFileName = StringResources.Get(-108805914);
    /// <summary>
    /// Holds a bare file name until the constructor prefixes it with the folder; from then on it is
    /// a full path.
    /// </summary>
    private string defaultConfigFile = StringResources.Get(-108805902);
    private string settingsFile = StringResources.Get(-108806002);
    /// <summary>
    /// Both caches are null until their first successful read. pagesCache is keyed by job id and
    /// sizesCache by size text.
    /// </summary>
    private Hashtable pagesCache, sizesCache;
    /// <summary>
    /// Working document that is shared by the load, edit and save methods. AppendRectangle and
    /// LoadTemplates act on whatever document was loaded last.
    /// </summary>
    private XmlDocument document;

    /// <summary>
    /// The paths are set before EnsureFiles runs because it tests and writes them.
    /// defaultConfigFile and settingsFile are prefixed in place, so a second run would prefix them
    /// twice; the private constructor and static instance allow only one run.
    /// </summary>
    private LayoutStore()
    {
        AppHelper.LogInfo(StringResources.Get(-108805986), this);
        baseFolder = AppHelper.ConfigFolder;
        SetPagesFilePath(baseFolder + pagesFileName);
        SetTemplatesFilePath(baseFolder + templatesFileName);
        SetSizesFilePath(baseFolder + sizesFileName);
        defaultConfigFile = baseFolder + defaultConfigFile;
        settingsFile = baseFolder + settingsFile;
        EnsureFiles();
    } private static readonly LayoutStore instance = new();
    /// <summary>
    /// The instance, and with it the default files, is created by the static field initializer when
    /// the class is first initialized.
    /// </summary>
    public static LayoutStore GetInstance() { return instance; }
    private string GetPagesFilePath() { return pagesFilePath; }
    private void SetPagesFilePath(string path) { pagesFilePath = path; }
    private string GetTemplatesFilePath() { return templatesFilePath; }
    private void SetTemplatesFilePath(string path) { templatesFilePath = path; }
    private string GetSizesFilePath() { return sizesFilePath; }
    private void SetSizesFilePath(string path) { sizesFilePath = path; }
    private XmlDocument GetDocument() { return document; }
    private void SetDocument(XmlDocument value) { document = value; }

    /// <summary>
    /// Each of the three files is written with its default content only when it is missing, so
    /// existing files are never overwritten. Any exception is logged twice, at info and error
    /// level, and is not rethrown, so construction still finishes when the folder cannot be
    /// written.
    /// </summary>
    private void EnsureFiles()
    {
        AppHelper.LogInfo(StringResources.Get(-108805966), this);
        try
        {
            if (!File.Exists(GetPagesFilePath()))
            {
                AppHelper.LogInfo(StringResources.Get(-108806079) + GetPagesFilePath(), this);
                File.WriteAllText(GetPagesFilePath(), LocalizedResources.GetDefaultPages());
            }
            if (!File.Exists(GetTemplatesFilePath()))
            {
                AppHelper.LogInfo(StringResources.Get(-108806079) + GetTemplatesFilePath(), this);
                File.WriteAllText(GetTemplatesFilePath(), LocalizedResources.GetErrorDefaultMessage());
            }

            if (!File.Exists(GetSizesFilePath()))
            {
                AppHelper.LogInfo(StringResources.Get(-108806079) + GetSizesFilePath(), this);
                File.WriteAllText(GetSizesFilePath(), LocalizedResources.GetDefaultSizes());
            }
        }
        catch (Exception ex)
        {
            AppHelper.LogInfo(StringResources.Get(-108806056) + ex.Message, this);
            AppHelper.LogError(this, StringResources.Get(-108806134), ex);
        }
    }

    /// <summary>
    /// Does nothing when a file already exists at session.ReportFolder(), so each session report is
    /// written once and later calls leave it unchanged. The root carries position and start time,
    /// then a type and count that depend on the print mode, and one container of entries.
    /// </summary>
    internal void WriteLayoutFile(PresentationSession session)
    {
        if (!File.Exists(session.ReportFolder()))
        {
            XmlDocument doc = new();
            XmlNode declaration = doc.CreateXmlDeclaration(StringResources.Get(-108806103), StringResources.Get(-108806081), null), entry, root, container;
            XmlAttribute countAttribute, typeAttribute, numberAttribute, positionAttribute, startAttribute, pathAttribute, pageAttribute, savedAttribute, serviceAttribute;

            root = doc.CreateElement(StringResources.Get(-108805693));
            doc.AppendChild(declaration);
            positionAttribute = doc.CreateAttribute(StringResources.Get(-108805675));
            startAttribute = doc.CreateAttribute(StringResources.Get(-108805670));
            positionAttribute.Value = session.Position().ToString();
            startAttribute.Value = session.StartTime().ToString();
            root.Attributes.Append(positionAttribute);
            root.Attributes.Append(startAttribute);

            countAttribute = doc.CreateAttribute(StringResources.Get(-108805650));
            typeAttribute = doc.CreateAttribute(StringResources.Get(-108801274));
            // In batch mode the count is the session's active count. Otherwise it is the number of
            // resources, which matches the number of entries written below.
            if (session.Mode() == PrintMode.Lote)
            {
                countAttribute.Value = session.ActiveCount().ToString();
                typeAttribute.Value = StringResources.Get(-108805647);
            }
            else
            {
                countAttribute.Value = session.Resources().Count.ToString();
                typeAttribute.Value = StringResources.Get(-108805756);
            }
            root.Attributes.Append(typeAttribute);
            root.Attributes.Append(countAttribute);

            container = null;
            if (session.Mode() == PrintMode.Lote)
            {
                container = doc.CreateElement(StringResources.Get(-108805742));
                // Only saved batches get an entry; unsaved ones are skipped entirely.
                foreach (ScanBatch batch in session.Pages().Values)
                {
                    if (batch.GetIsSaved())
                    {
                        entry = doc.CreateElement(StringResources.Get(-108805647));
                        numberAttribute = doc.CreateAttribute(StringResources.Get(-108798198));
                        numberAttribute.Value = batch.GetNumber().ToString();
                        entry.Attributes.Append(numberAttribute);
                        pathAttribute = doc.CreateAttribute(StringResources.Get(-108805722));
                        pathAttribute.Value = batch.GetFilePath();
                        entry.Attributes.Append(pathAttribute);
                        pageAttribute = doc.CreateAttribute(StringResources.Get(-108805715));
                        pageAttribute.Value = batch.GetPageNumber().ToString();
                        entry.Attributes.Append(pageAttribute);
                        savedAttribute = doc.CreateAttribute(StringResources.Get(-108805698));
                        // This always writes the text of true, because only saved batches reach
                        // this point.
                        savedAttribute.Value = batch.GetIsSaved().ToString();
                        entry.Attributes.Append(savedAttribute);
                        serviceAttribute = doc.CreateAttribute(StringResources.Get(-108805821));
                        serviceAttribute.Value = batch.GetServiceInfo().GetName();
                        entry.Attributes.Append(serviceAttribute);

                        foreach (LayoutItem item in batch.GetPages().Values)
                        {
                            XmlNode itemNode = doc.CreateElement(StringResources.Get(-108805806));
                            // A null item still produces an empty element, so the item elements
                            // keep their positions within the batch.
                            itemNode.InnerText = item == null ? string.Empty : item.GetPath();
                            entry.AppendChild(itemNode);
                        }
                        container.AppendChild(entry);
                    }
                }
            }
            else
            {
                // Outside batch mode each resource becomes one element whose text is its path,
                // with its copy count and print job name as attributes.
                container = doc.CreateElement(StringResources.Get(-108805799));
                foreach (LayoutItem item in session.Resources().Values)
                {
                    entry = doc.CreateElement(StringResources.Get(-108805806));
                    entry.InnerText = item.GetPath();
                    XmlAttribute copiesAttribute = doc.CreateAttribute(StringResources.Get(-108805772));
                    copiesAttribute.Value = item.GetCopies().ToString();
                    entry.Attributes.Append(copiesAttribute);
                    XmlAttribute itemServiceAttribute = doc.CreateAttribute(StringResources.Get(-108805821));
                    itemServiceAttribute.Value = item.GetPrintJob().GetName();
                    entry.Attributes.Append(itemServiceAttribute);
                    container.AppendChild(entry);
                }
            }

            root.AppendChild(container);
            doc.AppendChild(root);

            // ReportFolder() is used as the full path of the output file, both for the existence
            // check and for the save.
            doc.Save(session.ReportFolder());
        }
    }

    /// <summary>
    /// Returns at once and gives the caller no signal of completion or failure; the report appears
    /// on disk at some later time.
    /// </summary>
    public void SaveLayoutAsync(PresentationSession session)
    {
        new Thread(new ThreadStart(delegate
        {
            // A random delay of 0 to 2.9 seconds in 100 ms steps before writing. Each call runs on
            // its own thread; these writes take turns, so a later one finds the file written, and a
            // failed write is logged instead of ending the program.
            Thread.Sleep(new Random().Next(0, 30) * 100);
            try { lock (this) WriteLayoutFile(session); }
            catch (Exception ex) { AppHelper.LogError(this, session.ReportFolder(), ex); }
        })).Start();
    }

    public bool PagesFileExists()
    {
        return File.Exists(GetPagesFilePath());
    }

    /// <summary>
    /// The returned job is the one LoadTemplates fills from the freshly saved entry, or null if
    /// that read fails.
    /// </summary>
    internal PrintJob SavePage(PrintJob job)
    {
        // The order matters: the file must exist before AppendPageEntry loads it, and LoadTemplates
        // reads the document that the append left in memory.
        CreatePagesFileIfMissing();
        AppendPageEntry(job);
        return LoadTemplates(job);
    }

    /// <summary>
    /// Removal saves the file before SavePage reloads it, so the old entry for this id is replaced
    /// by one built from the job's current attributes, with its rectangles computed again.
    /// </summary>
    internal PrintJob UpdatePage(PrintJob job)
    {
        RemovePageEntry(job);
        return SavePage(job);
    }

    /// <summary>
    /// A failed load is logged and processing continues on the new, empty document.
    /// </summary>
    internal void RemovePageEntry(PrintJob job)
    {
        SetDocument(new XmlDocument());
        try { GetDocument().Load(GetPagesFilePath()); } catch (Exception e) { AppHelper.LogError(this, StringResources.Get(-108805767) + GetPagesFilePath(), e); }

        XmlNode root = GetDocument().SelectSingleNode(StringResources.Get(-108805869));
        // The loop stops at the first node whose id attribute matches, so at most one entry is
        // removed per call even if the file holds duplicates.
        foreach (XmlNode node in GetDocument().SelectNodes(StringResources.Get(-108805854)))
        {
            // Ids are compared as strings, using job.GetId().ToString() against the stored
            // attribute text.
            if (node.Attributes[StringResources.Get(-108805675)].Value.Equals(job.GetId().ToString()))
            {
                root.RemoveChild(node);
                break;
            }
        }

        // The file is saved whether or not a node was removed.
        GetDocument().Save(GetPagesFilePath());
    }

    /// <summary>
    /// A cached table is returned without touching the disk. When the pages file is missing the
    /// method returns null and caches nothing, so a later call tries again.
    /// </summary>
    public Hashtable LoadPagesCache()
    {
        if (pagesCache != null) return pagesCache;

        if (File.Exists(GetPagesFilePath()))
        {
            SetDocument(new XmlDocument());
            try { GetDocument().Load(GetPagesFilePath()); } catch (Exception e)
            {
                AppHelper.LogError(this, StringResources.Get(-108805767) + GetPagesFilePath(), e);
                // After a load failure the file is reset to the default pages content, so later
                // loads read a well-formed file.
                File.WriteAllText(GetPagesFilePath(), LocalizedResources.GetDefaultPages());
            }
            // pagesCache is still null while ReadPages runs, so LoadTemplates skips its own cache
            // insert here and the table built by ReadPages becomes the cache.
            pagesCache = ReadPages();
            return pagesCache;
        }
        return default;
    }

    /// <summary>
    /// Returns an empty table when no pages are available. The result is keyed by job name, so two
    /// jobs of the same mode with the same name make Hashtable.Add throw ArgumentException.
    /// </summary>
    public Hashtable GetPagesByMode(PrintMode mode)
    {
        Hashtable result = new();
        Hashtable pages = LoadPagesCache();
        if (pages != null)
            foreach (PrintJob job in pages.Values)
                if (job.GetMode() == mode) result.Add(job.GetName(), job);
        return result;
    }

    /// <summary>
    /// Writes only a declaration and an empty root element. The root name comes from the same
    /// StringResources entry that AppendPageEntry and RemovePageEntry select.
    /// </summary>
    public void CreatePagesFileIfMissing()
    {
        if (PagesFileExists()) return;
        XmlDocument doc = new();
        XmlNode declaration = doc.CreateXmlDeclaration(StringResources.Get(-108806103), StringResources.Get(-108806081), null), root = doc.CreateElement(StringResources.Get(-108805869));
        doc.AppendChild(declaration);
        doc.AppendChild(root);
        doc.Save(GetPagesFilePath());
    }

    /// <summary>
    /// The shared document must be loaded before AppendRectangles runs, because AppendRectangle
    /// creates its nodes with GetDocument(), and XmlDocument rejects nodes created by another
    /// document.
    /// </summary>
    public void AppendPageEntry(PrintJob job)
    {
        SetDocument(new XmlDocument());
        try { GetDocument().Load(GetPagesFilePath()); } catch (Exception e) { AppHelper.LogError(this, StringResources.Get(-108805767) + GetPagesFilePath(), e); }

        XmlNode root = GetDocument().SelectSingleNode(StringResources.Get(-108805869)),
        page = GetDocument().CreateElement(StringResources.Get(-108805838));
        XmlAttribute idAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805675)), nameAttribute, deviceAttribute, modeAttribute, destinationAttribute, sizeAttribute, paperNameAttribute, printSizeAttribute, measureUnitAttribute;
        idAttribute.Value = job.GetId().ToString();
        page.Attributes.Append(idAttribute);
        nameAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805436));
        nameAttribute.Value = job.GetName().ToString();
        page.Attributes.Append(nameAttribute);
        deviceAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805429));
        deviceAttribute.Value = job.GetDeviceKind().ToString();
        page.Attributes.Append(deviceAttribute);
        modeAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805410));
        modeAttribute.Value = job.GetMode().ToString();
        page.Attributes.Append(modeAttribute);
        destinationAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805403));
        destinationAttribute.Value = job.GetDestination().ToString();
        page.Attributes.Append(destinationAttribute);
        sizeAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805400));
        sizeAttribute.Value = job.GetPaperSize().ToString();
        page.Attributes.Append(sizeAttribute);
        paperNameAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805377));
        paperNameAttribute.Value = job.GetPaperName().ToString();
        page.Attributes.Append(paperNameAttribute);
        printSizeAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805501));
        // When the print size text equals the paper size text, the paper name is stored
        // instead. On load, ResolveSize treats a print size equal to the paper name as "no override"
        // and falls back to the size.
        printSizeAttribute.Value = job.GetPrintSize().SizeText() == job.GetPaperSize().SizeText() ? job.GetPaperName().ToString() : job.GetPrintSize().SizeText();
        page.Attributes.Append(printSizeAttribute);
        measureUnitAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805485));
        // Written with AppHelper.StringType and read back with AppHelper.ParseMeasureUnit in
        // ReadPages.
        measureUnitAttribute.Value = AppHelper.StringType(job.GetMeasureUnit());
        page.Attributes.Append(measureUnitAttribute);

        // The rectangles are appended to the page before the page is attached to the root; the
        // file is saved only after both steps.
        AppendRectangles(job, page);

        root.AppendChild(page);

        GetDocument().Save(GetPagesFilePath());
    }

    /// <summary>
    /// Instant rectangles are always added. Batch rectangles are added only when
    /// ServicesController.SearchSize returns a service name for the job.
    /// </summary>
    private void AppendRectangles(PrintJob job, XmlNode page)
    {
        AppendInstantRectangles(job, page);
        string service = ServicesController.SearchSize(job);
        if (service != null) AppendBatchRectangles(job, page, service);
    }

    /// <summary>
    /// Copies the templates file into the local database: first the instant section with
    /// PrintMode.Instantanea, then the batch section with PrintMode.Lote. Each area row is named
    /// with its template name, a separator and the area name, and is linked to its template by
    /// name. Nothing here catches exceptions, so a missing file, section or attribute ends the
    /// import partway through.
    /// </summary>
    public void ImportSettingsToDatabase()
    {
        LocalBBDDConnection connection = new();
        XmlDocument templates = new();
        templates.Load(GetTemplatesFilePath());

        foreach (XmlNode template in templates.SelectSingleNode(StringResources.Get(-108805465)).SelectNodes(StringResources.Get(-108805453)))
        {
            string name, x, y, width, height, orientation;

            name = template.Attributes[StringResources.Get(-108805675)].Value;
            x = template.Attributes[StringResources.Get(-108805566)].Value;
            y = template.Attributes[StringResources.Get(-108805558)].Value;
            width = template.Attributes[StringResources.Get(-108805550)].Value;
            height = template.Attributes[StringResources.Get(-108805530)].Value;
            // One orientation value maps to the landscape key and every other value to the portrait
            // key. LoadTemplates uses the same mapping for landscape.
            orientation = template.Attributes[StringResources.Get(-108805525)].Value.Equals(StringResources.Get(-108803269)) ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey;
            connection.InsertTemplateIfMissing(name, x, y, width, height, orientation, PrintMode.Instantanea);

            foreach (XmlNode area in template.SelectNodes(StringResources.Get(-108805509)))
            {
                string areaName, areaX, areaY, areaWidth, areaHeight;

                areaName = area.Attributes[StringResources.Get(-108805675)].Value;
                areaX = area.Attributes[StringResources.Get(-108805566)].Value;
                areaY = area.Attributes[StringResources.Get(-108805558)].Value;
                areaWidth = area.Attributes[StringResources.Get(-108805550)].Value;
                areaHeight = area.Attributes[StringResources.Get(-108805530)].Value;
                connection.InsertRectangleIfMissing(name + StringResources.Get(-108802337) + areaName, areaX, areaY, areaWidth, areaHeight, name);
            }
        }

        // Same steps as the loop above, applied to the batch section and stored with
        // PrintMode.Lote.
        foreach (XmlNode template in templates.SelectSingleNode(StringResources.Get(-108805621)).SelectNodes(StringResources.Get(-108805453)))
        {
            string name, x, y, width, height, orientation;

            name = template.Attributes[StringResources.Get(-108805675)].Value;
            x = template.Attributes[StringResources.Get(-108805566)].Value;
            y = template.Attributes[StringResources.Get(-108805558)].Value;
            width = template.Attributes[StringResources.Get(-108805550)].Value;
            height = template.Attributes[StringResources.Get(-108805530)].Value;
            orientation = template.Attributes[StringResources.Get(-108805525)].Value.Equals(StringResources.Get(-108803269)) ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey;
            connection.InsertTemplateIfMissing(name, x, y, width, height, orientation, PrintMode.Lote);

            foreach (XmlNode area in template.SelectNodes(StringResources.Get(-108805509)))
            {
                string areaName, areaX, areaY, areaWidth, areaHeight;

                areaName = area.Attributes[StringResources.Get(-108805675)].Value;
                areaX = area.Attributes[StringResources.Get(-108805566)].Value;
                areaY = area.Attributes[StringResources.Get(-108805558)].Value;
                areaWidth = area.Attributes[StringResources.Get(-108805550)].Value;
                areaHeight = area.Attributes[StringResources.Get(-108805530)].Value;
                connection.InsertRectangleIfMissing(name + StringResources.Get(-108802337) + areaName, areaX, areaY, areaWidth, areaHeight, name);
            }
        }
    }

    /// <summary>
    /// GetSizes loads and caches the sizes file if needed, and then each size is saved to the
    /// database in turn.
    /// </summary>
    public void SaveDefaultSizesToDatabase()
    {
        var local = new LocalBBDDConnection();
        foreach (PrintSize size in GetSizes().Values)
            local.SaveDefaultSize(size);
    }

    /// <summary>
    /// For each template in the instant section, builds a landscape rectangle and then its portrait
    /// twin. The template's own position and size attributes are not read: the position is always
    /// 0,0, and the size is the paper's size.
    /// </summary>
    private void AppendInstantRectangles(PrintJob job, XmlNode page)
    {
        XmlDocument templates = new();
        templates.Load(GetTemplatesFilePath());

        foreach (XmlNode template in templates.SelectSingleNode(StringResources.Get(-108805465)).SelectNodes(StringResources.Get(-108805453)))
        {
            // Printer dimensions are looked up only for printer devices. For other devices the
            // job's paper size is used as it stands.
            PaperSizeInfo paperInfo = job.GetDeviceKind().Equals(DeviceKind.Impresora) ? PaperCatalog.GetPrinter(job.GetDestination()) : null;
            string name = job.GetName() + StringResources.Get(-108802337) + template.Attributes[StringResources.Get(-108805675)].Value;
            int x = 0, y = 0;
            // Printer paper sizes are converted with ToMillimeters. For example, 827 becomes 827 ×
            // 0.254 = 210.058, which rounds to 210.06.
            double width = paperInfo != null ? ToMillimeters(paperInfo.FindPaperSize(job.GetPaperName()).Width) : job.GetPaperSize().Width();
            double height = paperInfo != null ? ToMillimeters(paperInfo.FindPaperSize(job.GetPaperName()).Height) : job.GetPaperSize().Height();
            // Ensures width ≥ height, so the first rectangle is landscape. For example, 210 × 297
            // becomes 297 × 210.
            if (width < height)
            {
                double swap = height;
                height = width;
                width = swap;
            }
            // When the paper and print size texts differ, the print size's own width and height
            // are used unchanged. Otherwise the oriented paper dimensions are used.
            double printWidth = job.GetPaperSize().SizeText() != job.GetPrintSize().SizeText() ? job.GetPrintSize().Width() : width, printHeight = job.GetPaperSize().SizeText() != job.GetPrintSize().SizeText() ? job.GetPrintSize().Height() : height;
            double[] area = ServicesController.NormalizeRange(width, height, printWidth, printHeight);
            List<double[]> areas = new();
            areas.Add(area);

            AppendRectangle(page, name, x, y, width, height, PrintMode.Instantanea, areas);

            List<double[]> rotated = new();
            // Swaps x with y and width with height, so the area matches the rotated portrait
            // rectangle appended next.
            rotated.Add(new double[] { area[1], area[0], area[3], area[2] });
            AppendRectangle(page, name, x, y, height, width, PrintMode.Instantanea, rotated);
        }
    }

    /// <summary>
    /// Finds the templates section for the given service, using a path built from a prefix, the
    /// service name and a suffix. For each template it builds a portrait rectangle with areas
    /// scaled from the template, then the rotated landscape twin. Unlike the instant case, x and y
    /// come from the template attributes.
    /// </summary>
    private void AppendBatchRectangles(PrintJob job, XmlNode page, string service)
    {
        XmlDocument templates = new();
        templates.Load(GetTemplatesFilePath());

        XmlNode serviceNode = templates.SelectSingleNode(StringResources.Get(-108805604) + service + StringResources.Get(-108805592));
        double width, height;
        List<double[]> areas;
        int index;

        PaperSizeInfo paperInfo = job.GetDeviceKind().Equals(DeviceKind.Impresora) ? PaperCatalog.GetPrinter(job.GetDestination()) : null;
        foreach (XmlNode template in serviceNode.SelectNodes(StringResources.Get(-108805453)))
        {
            string name;
            int x, y, count;
            bool isPortrait, templatePortrait;
            XmlNodeList children;
            double templateWidth, templateHeight;
            double[] area;

            name = job.GetName() + StringResources.Get(-108802337) + template.Attributes[StringResources.Get(-108805675)].Value;
            x = int.Parse(template.Attributes[StringResources.Get(-108805566)].Value);
            y = int.Parse(template.Attributes[StringResources.Get(-108805558)].Value);
            width = paperInfo != null ? ToMillimeters(paperInfo.FindPaperSize(job.GetPaperName()).Width) : job.GetPaperSize().Width();
            height = paperInfo != null ? ToMillimeters(paperInfo.FindPaperSize(job.GetPaperName()).Height) : job.GetPaperSize().Height();
            // Ensures width ≤ height, the reverse of the instant case. For example, 297 × 210
            // becomes 210 × 297.
            if (width > height)
            {
                double swap = height;
                height = width;
                width = swap;
            }
            // Every child node of the template is read as an area, so its children are expected to
            // be area elements with all four position and size attributes.
            children = template.ChildNodes;
            count = children.Count;
            areas = new();
            templateWidth = double.Parse(template.Attributes[StringResources.Get(-108805550)].Value);
            templateHeight = double.Parse(template.Attributes[StringResources.Get(-108805530)].Value);
            // After the swap height ≥ width, so isPortrait is false only for a square sheet.
            isPortrait = height > width;
            templatePortrait = templateHeight > templateWidth;
            // When the orientations differ, the template's width and height are swapped before
            // scaling. For example, a 300 × 200 template on a 210 × 297 sheet is scaled as 200 ×
            // 300.
            bool sameOrientation = isPortrait == templatePortrait;
            for (index = 0; index < count; index++)
            {
                area = sameOrientation
                    ? ReadArea(isPortrait, children.Item(index), width, height, templateWidth, templateHeight)
                    : ReadArea(isPortrait, children.Item(index), width, height, templateHeight, templateWidth);
                areas.Add(area);
            }

            AppendRectangle(page, name, x, y, width, height, PrintMode.Lote, areas);

            // RotateAreas returns new arrays, so the portrait rectangle above keeps its original
            // areas.
            areas = RotateAreas(areas);

            AppendRectangle(page, name, x, y, height, width, PrintMode.Lote, areas);
        }
    }

    /// <summary>
    /// Creates its elements with the shared document, which must be the one that owns the parent
    /// node. The landscape attribute is the text of width &gt; height, which LoadTemplates reads
    /// back with bool.Parse.
    /// </summary>
    private void AppendRectangle(XmlNode parent, string name, int x, int y, double width, double height, PrintMode mode, List<double[]> areas)
    {
        XmlNode rectangle = GetDocument().CreateElement(StringResources.Get(-108805453)), areaNode;
        XmlAttribute nameAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805675));
        nameAttribute.Value = name;
        rectangle.Attributes.Append(nameAttribute);
        XmlAttribute landscapeAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805525));
        landscapeAttribute.Value = (width > height).ToString();
        rectangle.Attributes.Append(landscapeAttribute);
        XmlAttribute xAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805566));
        xAttribute.Value = x.ToString();
        rectangle.Attributes.Append(xAttribute);
        XmlAttribute yAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805558));
        yAttribute.Value = y.ToString();
        rectangle.Attributes.Append(yAttribute);
        XmlAttribute widthAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805550));
        // Numbers are written with the current culture's ToString and parsed back with
        // double.Parse, so a file round-trips only when it is written and read under the same
        // number format.
        widthAttribute.Value = width.ToString();
        rectangle.Attributes.Append(widthAttribute);
        XmlAttribute heightAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805530));
        heightAttribute.Value = height.ToString();
        rectangle.Attributes.Append(heightAttribute);
        XmlAttribute modeAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805410));
        modeAttribute.Value = AppHelper.StringType(mode);
        rectangle.Attributes.Append(modeAttribute);

        foreach (var area in areas)
        {
            areaNode = GetDocument().CreateElement(StringResources.Get(-108805509));
            XmlAttribute areaNameAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805675));
            // IndexOf compares array references, so the areas are numbered 1, 2, 3 and so on in
            // list order as long as no array instance appears twice in the list.
            areaNameAttribute.Value = (areas.IndexOf(area) + 1).ToString();
            areaNode.Attributes.Append(areaNameAttribute);
            XmlAttribute areaXAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805566));
            areaXAttribute.Value = area[0].ToString();
            areaNode.Attributes.Append(areaXAttribute);
            XmlAttribute areaYAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805558));
            areaYAttribute.Value = area[1].ToString();
            areaNode.Attributes.Append(areaYAttribute);
            XmlAttribute areaWidthAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805550));
            areaWidthAttribute.Value = area[2].ToString();
            areaNode.Attributes.Append(areaWidthAttribute);
            XmlAttribute areaHeightAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805530));
            areaHeightAttribute.Value = area[3].ToString();
            areaNode.Attributes.Append(areaHeightAttribute);

            rectangle.AppendChild(areaNode);
        }

        parent.AppendChild(rectangle);
    }

    /// <summary>
    /// Maps each {x, y, width, height} to {y, x, height, width} in new arrays. For example, {10,
    /// 20, 30, 40} becomes {20, 10, 40, 30}.
    /// </summary>
    private List<double[]> RotateAreas(List<double[]> areas)
    {
        List<double[]> rotated = new();
        foreach (double[] area in areas) rotated.Add(new double[] { area[1], area[0], area[3], area[2] });
        return rotated;
    }

    /// <summary>
    /// Builds one PrintJob per page node of the shared document and fills its templates with
    /// LoadTemplates. If an id appears more than once, the later node replaces the earlier one in
    /// the table.
    /// </summary>
    private Hashtable ReadPages()
    {
        Hashtable pages = new();

        foreach (XmlNode node in GetDocument().SelectNodes(StringResources.Get(-108805854)))
        {
            PrintJob job;
            // Both fields are compared in lower case. A value that does not match falls back to
            // Instantanea for the mode and to Impresora for the device.
            PrintMode mode = node.Attributes[StringResources.Get(-108805410)].Value.ToLower().Equals(StringResources.Get(-108801165)) ? PrintMode.Lote : PrintMode.Instantanea;
            DeviceKind device = node.Attributes[StringResources.Get(-108805429)].Value.ToLower().Equals(StringResources.Get(-108801267)) ? DeviceKind.Plantilla : DeviceKind.Impresora;
            // The print size attribute may be absent; it is then passed as null, and ResolveSize
            // returns the plain size.
            string printSize = ResolveSize(node.Attributes[StringResources.Get(-108805400)].Value, node.Attributes[StringResources.Get(-108805377)].Value, node.Attributes[StringResources.Get(-108805501)] != null ? node.Attributes[StringResources.Get(-108805501)].Value : null);
            // The resolved print size serves both as the print size text and as the source of the
            // second size object; the first size object is built from the stored size attribute.
            job = new(node.Attributes[StringResources.Get(-108805675)].Value, node.Attributes[StringResources.Get(-108805436)].Value, mode, device, node.Attributes[StringResources.Get(-108805403)].Value, node.Attributes[StringResources.Get(-108805377)].Value, printSize, new(node.Attributes[StringResources.Get(-108805400)].Value), new(printSize), AppHelper.ParseMeasureUnit(node.Attributes[StringResources.Get(-108805485)].Value));
            job = LoadTemplates(job);
            if (pages.ContainsKey(job.GetId())) pages[job.GetId()] = job; else pages.Add(job.GetId(), job);
        }

        return pages;
    }

    /// <summary>
    /// For example, ResolveSize(S, N, N) returns S, while ResolveSize(S, N, T) with T non-empty and
    /// different from N returns T.
    /// </summary>
    private string ResolveSize(string size, string paperName, string printSize)
    {
        string result = size;
        // A null, empty, or paper-name-equal print size means the job prints at its own size. Only a
        // different value replaces it.
        if (printSize != null && printSize != string.Empty && printSize != paperName) result = printSize;
        return result;
    }

    /// <summary>
    /// Reads the page node for this id from the shared document: the freshly appended one after
    /// SavePage, or the loaded pages file inside ReadPages. Each child rectangle becomes a
    /// PhotoPage, and its area children become ProductSpec items. The job is added to pagesCache
    /// only when the cache is loaded and lacks its id; an existing entry is kept.
    /// </summary>
    private PrintJob LoadTemplates(PrintJob job)
    {
        try
        {
            XmlNodeList rectangles = GetDocument()
                .SelectSingleNode(StringResources.Get(-108805583) + job.GetId() + StringResources.Get(-108805592))
                .ChildNodes;

            PhotoPage template = null;
            foreach (XmlNode rectangle in rectangles)
            {
                List<ProductSpec> areas;
                int number;

                string name, label;
                double width, height, x, y;
                bool landscape;
                PrintMode mode;
                name = rectangle.Attributes[StringResources.Get(-108805675)].Value;
                width = double.Parse(rectangle.Attributes[StringResources.Get(-108805550)].Value);
                height = double.Parse(rectangle.Attributes[StringResources.Get(-108805530)].Value);
                landscape = bool.Parse(rectangle.Attributes[StringResources.Get(-108805525)].Value);
                mode = AppHelper.ParsePrintMode(rectangle.Attributes[StringResources.Get(-108805410)].Value);

                areas = new();

                foreach (XmlNode areaNode in rectangle.ChildNodes)
                {
                    number = int.Parse(areaNode.Attributes[StringResources.Get(-108805675)].Value);
                    label = string.Empty;
                    double areaHeight = double.Parse(areaNode.Attributes[StringResources.Get(-108805530)].Value);
                    double areaWidth = double.Parse(areaNode.Attributes[StringResources.Get(-108805550)].Value);
                    x = double.Parse(areaNode.Attributes[StringResources.Get(-108805566)].Value);
                    y = double.Parse(areaNode.Attributes[StringResources.Get(-108805558)].Value);

                    // The area number is passed in two argument positions, the label is always
                    // empty, and height comes before width in the argument list.
                    ProductSpec spec = new(number, label, false, number, areaHeight, areaWidth, x, y);
                    areas.Add(spec);
                }
                template = new(name, width, height, landscape ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey, areas, mode);

                job.AddTemplate(template);
            }
            // Sorting is done once, after every template has been added.
            job.SortInstant();
            job.SortBatch();

            if (pagesCache != null && !pagesCache.Contains(job.GetId())) pagesCache.Add(job.GetId(), job);
            return job;
        }
        catch (Exception e) { AppHelper.LogError(this, StringResources.Get(-108805173), e); }
        // Any failure while reading templates, including a page node that is not found, is logged and
        // yields null. Callers of SavePage and UpdatePage can therefore receive null.
        return null;
    }

    /// <summary>
    /// The first call replaces the shared document with the sizes file. Any page document loaded
    /// before it is therefore no longer what GetDocument() returns.
    /// </summary>
    internal Hashtable GetSizes()
    {
        if (sizesCache != null) return sizesCache;

        SetDocument(new XmlDocument());
        try { GetDocument().Load(GetSizesFilePath()); } catch (Exception e) { AppHelper.LogError(this, StringResources.Get(-108805767) + GetSizesFilePath(), e); }

        sizesCache = ReadSizes();
        return sizesCache;
    }

    /// <summary>
    /// Keyed by SizeText(), so two entries with the same size text make Hashtable.Add throw
    /// ArgumentException.
    /// </summary>
    private Hashtable ReadSizes()
    {
        Hashtable sizes = new();

        foreach (XmlNode node in GetDocument().SelectNodes(StringResources.Get(-108805127)))
        {
            PrintSize size = new(node.Attributes[StringResources.Get(-108805675)].Value, double.Parse(node.Attributes[StringResources.Get(-108805550)].Value), double.Parse(node.Attributes[StringResources.Get(-108805530)].Value));
            sizes.Add(size.SizeText(), size);
        }

        return sizes;
    }

    /// <summary>
    /// The name written is SizeText(), the same string ReadSizes later uses as its key. The file is
    /// saved before the cache is updated.
    /// </summary>
    internal void AddSize(PrintSize size)
    {
        SetDocument(new XmlDocument());
        try { GetDocument().Load(GetSizesFilePath()); } catch (Exception e) { AppHelper.LogError(this, StringResources.Get(-108805767) + GetSizesFilePath(), e); }

        XmlNode root = GetDocument().SelectSingleNode(StringResources.Get(-108805239)),
        sizeNode = GetDocument().CreateElement(StringResources.Get(-108805224));
        XmlAttribute nameAttribute, widthAttribute, heightAttribute;
        nameAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805675));
        nameAttribute.Value = size.SizeText().ToString();
        sizeNode.Attributes.Append(nameAttribute);
        widthAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805550));
        widthAttribute.Value = size.Width().ToString();
        sizeNode.Attributes.Append(widthAttribute);
        heightAttribute = GetDocument().CreateAttribute(StringResources.Get(-108805530));
        heightAttribute.Value = size.Height().ToString();
        sizeNode.Attributes.Append(heightAttribute);
        root.AppendChild(sizeNode);

        GetDocument().Save(GetSizesFilePath());
        sizesCache.Add(size.SizeText(), size);
    }

    /// <summary>
    /// The fixed key list sets which settings are written and in what order. Keys missing from the
    /// table are skipped.
    /// </summary>
    internal void SaveSettings(Hashtable settings)
    {
        XmlDocument doc = new();
        doc.CreateXmlDeclaration(StringResources.Get(-108806103), StringResources.Get(-108806081), null);
        XmlNode root = doc.CreateElement(StringResources.Get(-108805206));
        doc.AppendChild(root);
        foreach (string key in new List<string> { StringResources.Get(-108799520), StringResources.Get(-108799490), StringResources.Get(-108799605), StringResources.Get(-108799586), StringResources.Get(-108799576), StringResources.Get(-108799673), StringResources.Get(-108799670), StringResources.Get(-108799530), StringResources.Get(-108799655), StringResources.Get(-108799960), StringResources.Get(-108799628), StringResources.Get(-108799742), StringResources.Get(-108799720), StringResources.Get(-108799691), StringResources.Get(-108799282), StringResources.Get(-108799977), StringResources.Get(-108802496), StringResources.Get(-108802544) })
        {
            if (settings.ContainsKey(key))
            {
                // For this one key the element gets a different name, and its text is the encoded
                // resource string rather than the table value. LoadSettings maps that element back
                // to the key with a fixed resource value.
                if (StringResources.Get(-108799977).Equals(key))
                {
                    XmlNode xmlNode = doc.CreateElement(StringResources.Get(-108805301));
                    xmlNode.InnerText = UrlEncoder.Encode(StringResources.Get(-108799977), StringResources.Get(-108805296));
                    root.AppendChild(xmlNode);
                }
                else
                {
                    XmlNode xmlNode = doc.CreateElement(key);
                    // These three settings are encoded with UrlEncoder.Encode and decoded with Decode on
                    // load. The same key list must stay in step between SaveSettings and
                    // LoadSettings.
                    if (StringResources.Get(-108799520).Equals(key) || StringResources.Get(-108799490).Equals(key) || StringResources.Get(-108799282).Equals(key)) xmlNode.InnerText = UrlEncoder.Encode(settings[key].ToString(), StringResources.Get(-108805296));
                    else
                    {
                        try
                        {
                            // A null value makes ToString throw. The exception is logged and the
                            // element is still appended, with empty text.
                            xmlNode.InnerText = settings[key].ToString();
                        }
                        catch (Exception e) { AppHelper.LogInfo(StringResources.Get(-108805261) + key + StringResources.Get(-108805366) + e.ToString(), this); }
                    }
                    root.AppendChild(xmlNode);
                }
                
            }
        }
        doc.AppendChild(root);
        // Overwrites the whole settings file on every call.
        doc.Save(settingsFile);
    }

    /// <summary>
    /// Returns an empty table, apart from the defaulted key added below, when the file is missing.
    /// Two elements with the same name make Hashtable.Add throw ArgumentException.
    /// </summary>
    internal Hashtable LoadSettings()
    {
        Hashtable settings = new();
        if (File.Exists(settingsFile))
        {
            XmlDocument doc = new();
            doc.Load(settingsFile);
            foreach (XmlNode node in doc.SelectSingleNode(StringResources.Get(-108805357)).ChildNodes)
            {
                if (node.Name.Equals(StringResources.Get(-108799490))
                || node.Name.Equals(StringResources.Get(-108799520))
                || node.Name.Equals(StringResources.Get(-108799282))
                )
                    settings.Add(node.Name, UrlEncoder.Decode(node.InnerText, StringResources.Get(-108805296)));
                else if (node.Name.Equals(StringResources.Get(-108805301)))
                    settings.Add(StringResources.Get(-108799977), StringResources.Get(-108799968));
                else
                    settings.Add(node.Name, node.InnerText);
            }
        }

        // Guarantees that this key is always present, as an empty string when it was never saved.
        if (!settings.ContainsKey(StringResources.Get(-108799490))) settings.Add(StringResources.Get(-108799490), string.Empty);

        return settings;
    }

    /// <summary>
    /// Runs only when the file is missing, so the first snapshot is kept until DeleteDefaultConfig
    /// removes it. The 14 keys are the first 14 of SaveSettings' list, in the same order. Their
    /// values come from the database and are stored without encoding.
    /// </summary>
    internal void SaveDefaultConfig(LocalBBDDConnection connection)
    {
        if (!File.Exists(defaultConfigFile))
        {
            XmlDocument doc = new();
            doc.CreateXmlDeclaration(StringResources.Get(-108806103), StringResources.Get(-108806081), null);
            XmlNode root = doc.CreateElement(StringResources.Get(-108805206));
            doc.AppendChild(root);
            foreach (string key in new List<string> { StringResources.Get(-108799520), StringResources.Get(-108799490), StringResources.Get(-108799605), StringResources.Get(-108799586), StringResources.Get(-108799576), StringResources.Get(-108799673), StringResources.Get(-108799670), StringResources.Get(-108799530), StringResources.Get(-108799655), StringResources.Get(-108799960), StringResources.Get(-108799628), StringResources.Get(-108799742), StringResources.Get(-108799720), StringResources.Get(-108799691) })
            {
                XmlNode node = doc.CreateElement(key);
                node.InnerText = connection.SelectConfigurationData(key);
                root.AppendChild(node);
            }
            doc.AppendChild(root);
            doc.Save(defaultConfigFile);
        }
    }

    /// <summary>
    /// Reads every child element as raw text, with no decoding, and returns an empty table when the
    /// file is missing.
    /// </summary>
    internal Hashtable LoadDefaultConfig()
    {
        Hashtable settings = new();
        if (File.Exists(defaultConfigFile))
        {
            XmlDocument doc = new();
            doc.Load(defaultConfigFile);
            foreach (XmlNode node in doc.SelectSingleNode(StringResources.Get(-108805357)).ChildNodes)
            {
                settings.Add(node.Name, node.InnerText);
            }
        }
        return settings;
    }

    /// <summary>
    /// After deletion, the next SaveDefaultConfig call writes a new snapshot from the database.
    /// </summary>
    internal void DeleteDefaultConfig()
    {
        if (File.Exists(defaultConfigFile)) File.Delete(defaultConfigFile);
    }

    /// <summary>
    /// Same conversion as ToMillimeters, then rounded to a whole number. For example, 827 gives
    /// 210.06 and then 210.
    /// </summary>
    private int ToMillimetersRounded(double value)
    {
        return (int)Math.Round(Math.Round((value * 0.01 * 2.54) * 10, 2));
    }

    /// <summary>
    /// Converts hundredths of an inch to millimetres, rounded to two decimals. For example, 1169 ×
    /// 0.254 = 296.926, which becomes 296.93.
    /// </summary>
    private double ToMillimeters(double value)
    {
        return Math.Round((value * 0.01 * 2.54) * 10, 2);
    }

    /// <summary>
    /// In portrait the x, y, width and height attributes are read as they stand. Otherwise each
    /// pair is read swapped, which transposes the area to match the page. The area is then scaled
    /// from template size to sheet size.
    /// </summary>
    private double[] ReadArea(bool portrait, XmlNode node, double width, double height, double templateWidth, double templateHeight)
    {
        double[] area;
        double
            x = double.Parse(node.Attributes[portrait ? StringResources.Get(-108805566) : StringResources.Get(-108805558)].Value),
            y = double.Parse(node.Attributes[portrait ? StringResources.Get(-108805558) : StringResources.Get(-108805566)].Value),
            areaWidth = double.Parse(node.Attributes[portrait ? StringResources.Get(-108805550) : StringResources.Get(-108805530)].Value),
            areaHeight = double.Parse(node.Attributes[portrait ? StringResources.Get(-108805530) : StringResources.Get(-108805550)].Value);

        area = new double[] { x, y, areaWidth, areaHeight };

        // Scaling happens when either dimension differs from the template. An axis that matches
        // scales by a ratio of one.
        if (templateWidth != width || templateHeight != height)
            area = new double[]
            {
                Scale(area[0], width, templateWidth),
                Scale(area[1], height, templateHeight),
                Scale(area[2], width, templateWidth),
                Scale(area[3], height, templateHeight),
            };

        return area;
    }

    /// <summary>
    /// Rounds to two decimals first and then to a whole number. Math.Round's default rounds halves
    /// to even, so 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    private int RoundToInt(double value)
    {
        return (int)Math.Round(Math.Round(value, 2));
    }

    /// <summary>
    /// Rescales by target/source and keeps two decimals. For example, 20 on a 200-wide template
    /// scaled to a 210-wide sheet gives 20 × 210 / 200 = 21. A zero source yields infinity or NaN
    /// rather than an exception.
    /// </summary>
    private double Scale(double value, double target, double source)
    {
        return Math.Round((value * target) / source, 2);
    }
}
