/*
 * Sends the items of an order either to printers through System.Drawing printing or to folders as
 * image files. Dispatch groups cloned layout items (instant mode) or saved scan batches (batch
 * mode) by the id of their print job, with one table for printer jobs and one for folder jobs. It
 * then runs one print or save pass per group. The print passes share the instance fields with the
 * PrintPage and QueryPageSettings handlers: the run method sets the job, paper flag and current
 * item or batch, and the handlers read them and consume the group list one page at a time. An
 * instance keeps this state between calls, so one dispatch must finish before the next starts on
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using IXRIVEX.Auxiliar.Controllers;

/// <summary>
/// Holds the grouping tables and the per-run state that the print event handlers read, so each
/// print pass depends on the fields its run method set just before calling Print.
/// </summary>
public sealed class PrintDispatcher
{
    /// <summary>
    /// Starts as the dispatcher's own list, but after a layout run it references the group list
    /// taken from printerGroups, which OnLayoutPrintPage empties as pages print.
    /// </summary>
    private List<LayoutItem> layoutItems;
    /// <summary>
    /// Like layoutItems, this ends up pointing at a group list from printerGroups, and
    /// OnBatchPrintPage removes entries from it.
    /// </summary>
    private List<ScanBatch> batches;
    /// <summary>
    /// Maps a job id to a list of clones that go to a printer. The list holds LayoutItem in instant
    /// mode and ScanBatch in batch mode, so the cast depends on the mode that filled it.
    /// </summary>
    private Hashtable printerGroups;
    /// <summary>
    /// Same shape as printerGroups, for jobs whose device kind is a folder.
    /// </summary>
    private Hashtable folderGroups;
    private string printerName;
    /// <summary>
    /// Job of the current layout or batch run; OnLayoutPrintPage takes the page template from it.
    /// </summary>
    private PrintJob printJob;
    /// <summary>
    /// Item being drawn, set by the PDF loop or by OnLayoutQueryPageSettings before each PrintPage
    /// event.
    /// </summary>
    private LayoutItem currentItem;
    private ScanBatch currentBatch;
    /// <summary>
    /// Page template used by the draw handlers and passed to the folder copy. It keeps whatever
    /// value the last run or handler set.
    /// </summary>
    private PhotoPage currentPage;
    /// <summary>
    /// Set by the non-PDF runs to true when the paper is wider than tall; the QueryPageSettings
    /// handlers compare it with each page's orientation.
    /// </summary>
    private bool isLandscapePaper;
    /// <summary>
    /// Tells the PrintPage handlers whether each document holds exactly one page (true) or whether
    /// pages keep coming until the group list is empty (false).
    /// </summary>
    private bool isPdfPrinter;

    public PrintDispatcher()
    {
        layoutItems = new List<LayoutItem>();
        batches = new List<ScanBatch>();
        folderGroups = new Hashtable();
        printerGroups = new Hashtable();
    }

    /// <summary>
    /// Returns true when every group was printed or saved, and false after logging when any step
    /// throws. A failure leaves AppHelper.CurrentOrder set, because it is cleared only on success.
    /// </summary>
    public bool Dispatch(Hashtable items, PrintMode mode)
    {
        try
        {
            // All four collections are reset so that groups from a previous call do not mix into
            // this one.
            layoutItems.Clear();
            batches.Clear();
            folderGroups.Clear();
            printerGroups.Clear();
            DeviceKind deviceKind;
            switch (mode)
            {
                // Instant mode expects LayoutItem values in the table; each item adds one clone
                // per copy to the group of its job. For example, an item with 3 copies adds 3
                // clones.
                case PrintMode.Instantanea:
                    foreach (LayoutItem item in items.Values)
                    {// tenemos que agrupar files por printer
                        // The item is loaded while its copies and job are read, and unloaded again
                        // once its clones are queued.
                        item.Load();
                        for (int index = 0; index < item.GetCopies(); index++)
                        {
                            deviceKind = item.GetPrintJob().GetDeviceKind();
                            switch (deviceKind)
                            {
                                case DeviceKind.Impresora:
                                    // Groups are keyed by the job id, so items that share an id
                                    // end up in one print run whatever their order in the input.
                                    if (printerGroups.ContainsKey(item.GetPrintJob().GetId()))
                                        ((List<LayoutItem>)printerGroups[item.GetPrintJob().GetId()]).Add(item.Clone());
                                    else
                                    {
                                        List<LayoutItem> itemList = new List<LayoutItem>();
                                        itemList.Add(item.Clone());
                                        printerGroups.Add(item.GetPrintJob().GetId(), itemList);
                                    }
                                    break;
                                case DeviceKind.Carpeta:
                                    if (folderGroups.ContainsKey(item.GetPrintJob().GetId()))
                                        ((List<LayoutItem>)folderGroups[item.GetPrintJob().GetId()]).Add(item.Clone());
                                    else
                                    {
                                        List<LayoutItem> itemList = new List<LayoutItem>();
                                        itemList.Add(item.Clone());
                                        folderGroups.Add(item.GetPrintJob().GetId(), itemList);
                                    }
                                    break;
                            }
                        }
                        item.Unload();
                    }
                    // Each group is handed the job of its first clone, so all clones under one key
                    // are treated as sharing that job's destination and paper. Hashtable order
                    // sets the order in which groups run, not the input order.
                    foreach (string key in printerGroups.Keys)
                        PrintLayoutItems(((List<LayoutItem>)printerGroups[key])[0].GetPrintJob().GetDestination(), ((List<LayoutItem>)printerGroups[key])[0].GetPrintJob(), false);
                    foreach (string key in folderGroups.Keys)
                        CopyLayoutItemsToFolder(((List<LayoutItem>)folderGroups[key])[0].GetPrintJob().GetDestination(), ((List<LayoutItem>)folderGroups[key])[0].GetPrintJob(), false);
                    break;
                // Batch mode expects ScanBatch values and skips batches that are not saved. A
                // saved batch adds one clone per page number, so a batch reporting 2 pages is
                // queued twice.
                case PrintMode.Lote:
                    foreach (ScanBatch batch in items.Values)
                    {// tenemos que agrupar Sets por printer
                        if (batch.GetIsSaved())
                        {
                            for (int index = 0; index < batch.GetPageNumber(); index++)
                            {
                                deviceKind = batch.GetServiceInfo().GetDeviceKind();
                                switch (deviceKind)
                                {
                                    case DeviceKind.Impresora:
                                        // Only printer-bound batches call SaveIfFilled before
                                        // being cloned; folder-bound batches are cloned as they
                                        // are.
                                        batch.SaveIfFilled();
                                        if (printerGroups.ContainsKey(batch.GetServiceInfo().GetId()))
                                            ((List<ScanBatch>)printerGroups[batch.GetServiceInfo().GetId()]).Add(batch.Clone());
                                        else
                                        {
                                            List<ScanBatch> batchList = new List<ScanBatch>();
                                            batchList.Add(batch.Clone());
                                            printerGroups.Add(batch.GetServiceInfo().GetId(), batchList);
                                        }
                                        break;
                                    case DeviceKind.Carpeta:
                                        if (folderGroups.ContainsKey(batch.GetServiceInfo().GetId()))
                                            ((List<ScanBatch>)folderGroups[batch.GetServiceInfo().GetId()]).Add(batch.Clone());
                                        else
                                        {
                                            List<ScanBatch> batchList = new List<ScanBatch>();
                                            batchList.Add(batch.Clone());
                                            folderGroups.Add(batch.GetServiceInfo().GetId(), batchList);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    foreach (string key in printerGroups.Keys)
                        PrintBatches(((List<ScanBatch>)printerGroups[key])[0].GetServiceInfo().GetDestination(), ((List<ScanBatch>)printerGroups[key])[0].GetServiceInfo(), false);
                    foreach (string key in folderGroups.Keys)
                        SaveBatchesToFolder(((List<ScanBatch>)folderGroups[key])[0].GetServiceInfo().GetDestination(), ((List<ScanBatch>)folderGroups[key])[0].GetServiceInfo(), false);
                    break;
            }
            // Cleared only after every group has run, so the print and folder passes above can
            // still read the order name.
            AppHelper.CurrentOrder = null;
        }
        catch (Exception ex)
        {
            // The log line includes the current order's name, which is read here while it is still
            // set.
            AppHelper.LogError(StringResources.Get(-108803032) + AppHelper.CurrentOrder.GetName(), this, ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Prints every item in the group stored under this job's id. The working list is the group
    /// list itself, so the items consumed while printing are removed from that group.
    /// </summary>
    private void PrintLayoutItems(string destination, PrintJob job, bool option)
    {
        // This empties whatever list the field references, which after an earlier run is that
        // run's group list, before the field is pointed at the new group.
        layoutItems.Clear();
        printJob = job;
        layoutItems = (List<LayoutItem>)printerGroups[printJob.GetId()];
        printerName = destination;
        PrinterSettings printerSettings = new PrinterSettings();
        printerSettings.PrinterName = printerName;
        // The uppercased printer name is checked for both resource strings; when both match, the
        // PDF path runs and prints one single-page document per copy of each entry.
        if (printerName.ToUpper().Contains(StringResources.Get(-108802606)) && printerName.ToUpper().Contains(StringResources.Get(-108802599)))
        {
            AppHelper.LogInfo(StringResources.Get(-108802579), this);
            isPdfPrinter = true;
            foreach (LayoutItem item in layoutItems)
            {
                // Each queued clone is printed GetCopies times here, one PrintDocument per pass,
                // with currentItem set before Print because no QueryPageSettings handler runs on
                // this path.
                for (int index = 0; index < item.GetCopies(); ++index)
                {
                    currentItem = item;
                    currentItem.Load();
                    PrintDocument printDocument = new PrintDocument();
                    try
                    {
                        printDocument.PrinterSettings = printerSettings;
                        printDocument.PrinterSettings.DefaultPageSettings.PaperSize = PaperCatalog.GetPaperSize(printerSettings, job.GetPaperName());
                        printDocument.PrinterSettings.DefaultPageSettings.PrinterResolution = PaperCatalog.GetPrinterResolution(printerSettings);
                        // Orientation comes from the item and the paper. A horizontal item on
                        // paper taller than wide gets landscape true, and the same item on wide
                        // paper gets landscape false.
                        bool landscape = !currentItem.GetIsHorizontal();
                        if (printDocument.PrinterSettings.DefaultPageSettings.PaperSize.Height > printDocument.PrinterSettings.DefaultPageSettings.PaperSize.Width)
                            landscape = !landscape;
                        printDocument.PrinterSettings.DefaultPageSettings.Landscape = landscape;
                        // StandardPrintController prints without the status dialog. The same
                        // PrinterSettings object is reused for every document, so its defaults are
                        // overwritten on each pass.
                        StandardPrintController standardPrintController = new StandardPrintController();
                        printDocument.PrintController = standardPrintController;
                        printDocument.PrintPage += OnLayoutPrintPage;
                        printDocument.Print();
                    }
                    finally
                    {
                        printDocument.Dispose();
                    }
                }
            }
        }
        else
        {
            isPdfPrinter = false;
            // The non-PDF path prints the whole group as one document with one page per queued
            // clone, so copies come from the clones and Copies is kept at 1.
            PrintDocument printDocument = new PrintDocument();
            try
            {
                printDocument.PrinterSettings = printerSettings;
                printDocument.PrinterSettings.Copies = 1;
                printDocument.PrinterSettings.DefaultPageSettings.PaperSize = PaperCatalog.GetPaperSize(printerSettings, job.GetPaperName());
                printDocument.PrinterSettings.DefaultPageSettings.PrinterResolution = PaperCatalog.GetPrinterResolution(printerSettings);
                // Computed once per run because every page in the document uses the same paper;
                // OnLayoutQueryPageSettings reads it for each page.
                isLandscapePaper = printDocument.PrinterSettings.DefaultPageSettings.PaperSize.Width > printDocument.PrinterSettings.DefaultPageSettings.PaperSize.Height;
                printDocument.DocumentName = AppHelper.CurrentOrder.GetName();
                // QueryPageSettings is raised before each PrintPage, so this handler picks the
                // page's item before the drawing handler needs it.
                printDocument.QueryPageSettings += OnLayoutQueryPageSettings;
                StandardPrintController standardPrintController = new StandardPrintController();
                printDocument.PrintController = standardPrintController;
                printDocument.PrintPage += OnLayoutPrintPage;
                printDocument.Print();
            }
            finally
            {
                printDocument.Dispose();
            }
        }
    }

    /// <summary>
    /// Takes the head of the group list as the current item and loads it. OnLayoutPrintPage removes
    /// that head afterwards, so the next call sees the following clone.
    /// </summary>
    private void OnLayoutQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
    {
        currentItem = layoutItems[0];
        currentItem.Load();
        // Landscape is set when the item's horizontal flag differs from the paper's. A horizontal
        // item on narrow paper turns landscape, and a horizontal item on wide paper stays
        // portrait.
        e.PageSettings.Landscape = currentItem.GetIsHorizontal() != isLandscapePaper;
    }

    private void OnLayoutPrintPage(object sender, PrintPageEventArgs e)
    {
        try
        {
            // The job supplies separate page templates for horizontal and vertical items.
            currentPage = currentItem.GetIsHorizontal() ? printJob.GetInstantLandscapePage() : printJob.GetInstantPortraitPage();
            int width = e.PageBounds.Width;
            int height = e.PageBounds.Height;
            // PrinterResolution can report zero or negative values, so those fall back to the DPI
            // of the page's Graphics.
            int dpiX = e.PageSettings.PrinterResolution.X;
            int dpiY = e.PageSettings.PrinterResolution.Y;
            if (dpiX <= 0 || dpiY <= 0)
            {
                dpiX = (int)e.Graphics.DpiX;
                dpiY = (int)e.Graphics.DpiY;
            }
            // The off-screen bitmap is sized through MeasureConverter.PercentOf from the page
            // bounds and the DPI, so it can hold more pixels than the page bounds.
            int bitmapWidth = MeasureConverter.PercentOf(width, dpiX);
            int bitmapHeight = MeasureConverter.PercentOf(height, dpiY);
            // These margins are never changed; they only appear in the log line below.
            int marginX = -1;
            int marginY = -1;
            AppHelper.LogInfo(StringResources.Get(-108802688) + bitmapWidth.ToString() + StringResources.Get(-108802661) + bitmapHeight.ToString() + StringResources.Get(-108802644) + width.ToString() + StringResources.Get(-108802626) + height.ToString() + StringResources.Get(-108802751) + dpiX.ToString() + StringResources.Get(-108802734) + dpiY.ToString(), this);
            Bitmap bitmap = new Bitmap(bitmapWidth, bitmapHeight);
            try
            {
                AppHelper.LogError(this, StringResources.Get(-108802713) + bitmapWidth.ToString() + StringResources.Get(-108802661) + bitmapHeight.ToString() + StringResources.Get(-108802810) + marginX.ToString() + StringResources.Get(-108802805) + marginY.ToString(), new Exception());
                using (Graphics bitmapGraphics = Graphics.FromImage(bitmap))
                    currentPage.DrawPhotos(bitmapGraphics, bitmapWidth, bitmapHeight, currentItem);
                using (Graphics graphics = e.Graphics)
                {
                    // The whole bitmap is scaled into the page bounds, so the photo layout fills
                    // the page whatever its pixel size.
                    graphics.DrawImage(bitmap, new Rectangle(0, 0, width, height), new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
                    // In demo mode a diagonal line and a centered resource text are drawn over the
                    // page with the gradient brush.
                    if (new LocalBBDDConnection().IsDemo())
                    {
                        using (LinearGradientBrush linearGradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(width, height), Color.FromArgb(byte.MaxValue, 102, 237), Color.FromArgb(byte.MaxValue, 229, 41)))
                        {
                            using (Pen pen = new Pen(linearGradientBrush, 4f))
                            {
                                using (StringFormat stringFormat = new StringFormat())
                                {
                                    using (Font font = new Font(FontFamily.GenericMonospace, 40f, FontStyle.Bold))
                                    {
                                        using (Brush brush = new SolidBrush(Color.Yellow))
                                        {
                                            stringFormat.LineAlignment = StringAlignment.Center;
                                            stringFormat.Alignment = StringAlignment.Center;
                                            graphics.DrawLine(pen, new Point(0, 0), new Point(width, height));
                                            graphics.DrawString(StringResources.Get(-108802788), font, linearGradientBrush, new RectangleF(0, 0, width, height), stringFormat);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The rendered bitmap is also saved for the current item before it is disposed
                // below.
                ImageExporter.SaveWithResolution(bitmap, currentItem);
            }
            finally
            {
                bitmap.Dispose();
            }
            // On the PDF path each document holds one page. Otherwise the printed head is dropped,
            // and printing continues while clones remain; for example, 3 clones give 3 pages, and
            // the list is empty when the document ends.
            if (isPdfPrinter)
                e.HasMorePages = false;
            else
            {
                layoutItems.Remove(currentItem);
                e.HasMorePages = layoutItems.Count > 0;
            }
        }
        catch (Exception ex)
        {
            // A failing page is logged and passed on, so Print stops and Dispatch reports the
            // failure instead of clearing the order.
            AppHelper.LogError(this, StringResources.Get(-108802772), ex);
            throw;
        }
    }

    /// <summary>
    /// Writes each clone of the folder group into a subfolder named after the current order inside
    /// the job's destination, creating that subfolder when it is missing.
    /// </summary>
    private void CopyLayoutItemsToFolder(string destination, PrintJob job, bool option)
    {
        printerName = destination;
        string folder = job.GetDestination() + StringResources.Get(-108802363) + AppHelper.CurrentOrder.GetName() + StringResources.Get(-108802345);
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);
        foreach (LayoutItem item in (List<LayoutItem>)folderGroups[job.GetId()])
        {
            string path = folder + item.GetName();
            // When the plain name is taken, the loop tries numbered names from 0 upwards until one
            // is free. For example, if the name and the 0-prefixed name both exist, the file gets
            // the 1 prefix, so every clone of one item lands in its own file.
            for (int index = 0; System.IO.File.Exists(path); ++index)
                path = folder + index.ToString() + StringResources.Get(-108802337) + item.GetName();
            // currentPage is shared state, so the page passed here is whatever the last print run
            // or handler stored.
            ImageExporter.CopyImage(currentPage, item, path);
        }
    }

    /// <summary>
    /// Mirrors PrintLayoutItems for scan batches, reading the printer name from the job rather than
    /// from the destination argument.
    /// </summary>
    private void PrintBatches(string destination, PrintJob job, bool option)
    {
        batches.Clear();
        printerName = job.GetDestination();
        printJob = job;
        batches = (List<ScanBatch>)printerGroups[printJob.GetId()];
        PrinterSettings printerSettings = new PrinterSettings();
        printerSettings.PrinterName = printerName;
        if (printerName.ToUpper().Contains(StringResources.Get(-108802606)) && printerName.ToUpper().Contains(StringResources.Get(-108802599)))
        {
            AppHelper.LogInfo(StringResources.Get(-108802329), this);
            isPdfPrinter = true;
            foreach (ScanBatch batch in batches)
            {
                // On the PDF path each batch clone is printed once per page number it reports,
                // each time as a separate single-page document.
                for (int index = 0; index < batch.GetPageNumber(); index++)
                {
                    currentBatch = batch;
                    PrintDocument printDocument = new PrintDocument();
                    try
                    {
                        printDocument.PrinterSettings = printerSettings;
                        printDocument.PrinterSettings.DefaultPageSettings.PaperSize = PaperCatalog.GetPaperSize(printerSettings, job.GetPaperName());
                        printDocument.PrinterSettings.DefaultPageSettings.PrinterResolution = PaperCatalog.GetPrinterResolution(printerSettings);
                        // Batch pages ignore their own orientation here: landscape is true unless
                        // the paper is taller than wide.
                        bool landscape = true;
                        if (printDocument.PrinterSettings.DefaultPageSettings.PaperSize.Height > printDocument.PrinterSettings.DefaultPageSettings.PaperSize.Width)
                            landscape = !landscape;
                        printDocument.PrinterSettings.DefaultPageSettings.Landscape = landscape;
                        StandardPrintController standardPrintController = new StandardPrintController();
                        printDocument.PrintController = standardPrintController;
                        printDocument.PrintPage += OnBatchPrintPage;
                        // The batch's document becomes the page template before Print, because no
                        // QueryPageSettings handler sets it on this path.
                        currentPage = currentBatch.GetDocument();
                        printDocument.Print();
                    }
                    finally
                    {
                        printDocument.Dispose();
                    }
                }
            }
        }
        else
        {
            isPdfPrinter = false;
            // Unlike the layout path, this document keeps its default print controller and copy
            // count.
            PrintDocument printDocument = new PrintDocument();
            try
            {
                printDocument.PrinterSettings = printerSettings;
                printDocument.PrinterSettings.DefaultPageSettings.PaperSize = PaperCatalog.GetPaperSize(printerSettings, job.GetPaperName());

                isLandscapePaper = printDocument.PrinterSettings.DefaultPageSettings.PaperSize.Width > printDocument.PrinterSettings.DefaultPageSettings.PaperSize.Height;
                printDocument.PrinterSettings.DefaultPageSettings.PrinterResolution = PaperCatalog.GetPrinterResolution(printerSettings);
                printDocument.DocumentName = AppHelper.CurrentOrder.GetName();
                // Before each page, the handler takes the first remaining batch and its document,
                // and the PrintPage handler then draws it.
                printDocument.QueryPageSettings += OnBatchQueryPageSettings;
                printDocument.PrintPage += OnBatchPrintPage;
                printDocument.Print();
            }
            finally
            {
                printDocument.Dispose();
            }
        }
    }

    private void OnBatchQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
    {
        // OnBatchPrintPage removes this head after drawing, so each page takes the next batch in
        // the group.
        currentBatch = batches[0];
        currentPage = currentBatch.GetDocument();
        // The batch page turns landscape when its landscape flag differs from the paper's orientation.
        e.PageSettings.Landscape = currentPage.GetIsLandscape() != isLandscapePaper;
    }

    /// <summary>
    /// Renders the current batch's pages through the current document template into an off-screen
    /// bitmap sized from the page bounds and DPI. It then scales that bitmap onto the printed page
    /// and adds the demo overlay when demo mode is on.
    /// </summary>
    private void OnBatchPrintPage(object sender, PrintPageEventArgs e)
    {
        int width = e.PageBounds.Width;
        int height = e.PageBounds.Height;
        int dpiX = e.PageSettings.PrinterResolution.X;
        int dpiY = e.PageSettings.PrinterResolution.Y;
        // Zero or negative printer resolutions fall back to the Graphics DPI, as in the layout
        // handler.
        if (dpiX <= 0 || dpiY <= 0)
        {
            dpiX = (int)e.Graphics.DpiX;
            dpiY = (int)e.Graphics.DpiY;
        }
        int bitmapWidth = MeasureConverter.PercentOf(width, dpiX);
        int bitmapHeight = MeasureConverter.PercentOf(height, dpiY);
        Bitmap bitmap = new Bitmap(bitmapWidth, bitmapHeight);
        try
        {
            // The batch's page table is drawn onto the document template at the bitmap's full
            // size.
            using (Graphics bitmapGraphics = Graphics.FromImage(bitmap))
                currentPage.DrawBatch(bitmapGraphics, bitmapWidth, bitmapHeight, currentBatch.GetPages());
            using (Graphics graphics = e.Graphics)
            {
                graphics.DrawImage(bitmap, new Rectangle(0, 0, width, height), new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
                if (new LocalBBDDConnection().IsDemo())
                {
                    using (LinearGradientBrush linearGradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(width, height), Color.FromArgb(byte.MaxValue, 102, 237), Color.FromArgb(byte.MaxValue, 229, 41)))
                    {
                        using (Pen pen = new Pen(linearGradientBrush, 4f))
                        {
                            using (StringFormat stringFormat = new StringFormat())
                            {
                                using (Font font = new Font(FontFamily.GenericMonospace, 40f, FontStyle.Bold))
                                {
                                    using (Brush brush = new SolidBrush(Color.Yellow))
                                    {
                                        stringFormat.LineAlignment = StringAlignment.Center;
                                        stringFormat.Alignment = StringAlignment.Center;
                                        graphics.DrawLine(pen, new Point(0, 0), new Point(width, height));
                                        graphics.DrawString(StringResources.Get(-108802788), font, linearGradientBrush, new RectangleF(0, 0, width, height), stringFormat);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            bitmap.Dispose();
        }
        // On the PDF path each document ends after one page; otherwise the printed batch is
        // removed and printing continues until the group list is empty.
        if (isPdfPrinter)
        {
            e.HasMorePages = false;
        }
        else
        {
            batches.Remove(currentBatch);
            e.HasMorePages = batches.Count > 0;
        }
    }

    /// <summary>
    /// Renders each batch of the folder group and saves it into the same order subfolder that
    /// CopyLayoutItemsToFolder uses.
    /// </summary>
    private void SaveBatchesToFolder(string destination, PrintJob job, bool option)
    {
        printerName = destination;
        string folder = job.GetDestination() + StringResources.Get(-108802363) + AppHelper.CurrentOrder.GetName() + StringResources.Get(-108802345);
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);
        // File names come only from this counter, which restarts at 0 for each group. Three
        // batches give the numbers 0, 1 and 2 between the two resource strings.
        int fileNumber = 0;
        foreach (ScanBatch batch in (List<ScanBatch>)folderGroups[job.GetId()])
        {
            PhotoPage page = batch.GetDocument();
            Hashtable pages = batch.GetPages();
            // The batch's document and page table are passed together, so each file holds the
            // whole batch rendered through its own template.
            ImageExporter.RenderAndSave(page, pages, folder + StringResources.Get(-108802427) + (fileNumber++).ToString() + StringResources.Get(-108802423), true);
        }
    }
}
