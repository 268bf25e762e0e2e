/*
 * Models one batch of photos laid out on a page template. It holds a slot table keyed by each
 * photo spec's index, a flag set once the last slot is handed out, and the output image path in
 * the session template folder. Pages are added with AddPage, and the whole page is rendered to
 * that path through ImageExporter.RenderAndSave. ToScanItem wraps the rendered file as a
 * LayoutItem for the print job.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using App.Printing;

public sealed class ScanBatch
{
    private PhotoPage document;
    private Hashtable pages;
    private ProductSpec template;
    private PrintJob serviceInfo;
    private int number;
    private string filePath;
    private string name;
    private bool isFilled;
    private int pageNumber;
    private bool isSaved;

    /// <summary>
    /// The template is the first photo spec, so a document with no photos throws from First. Each
    /// spec index becomes a key holding null, and a repeated index throws from Hashtable.Add.
    /// </summary>
    public ScanBatch(PhotoPage document, int number, string name, PrintJob serviceInfo)
    {
        SetDocument(document);
        SetNumber(number);
        SetName(name);
        SetFilePath(AppHelper.Session.TemplateFolder() + name + StringResources.Get(-108802423));
        SetTemplate(GetDocument().GetPhotos().First());
        SetServiceInfo(serviceInfo);
        SetPages(new Hashtable());
        foreach (ProductSpec spec in GetDocument().GetPhotos())
        {
            GetPages().Add(spec.Index(), null);
        }
        SetPageNumber(1);
    }

    public PhotoPage GetDocument() { return document; }
    public void SetDocument(PhotoPage value) { document = value; }

    public Hashtable GetPages() { return pages; }
    public void SetPages(Hashtable value) { pages = value; }

    public ProductSpec GetTemplate() { return template; }
    public void SetTemplate(ProductSpec value) { template = value; }

    public PrintJob GetServiceInfo() { return serviceInfo; }
    public void SetServiceInfo(PrintJob value) { serviceInfo = value; }

    public int GetNumber() { return number; }
    public void SetNumber(int value) { number = value; }

    public string GetFilePath() { return filePath; }
    public void SetFilePath(string value) { filePath = value; }

    public string GetName() { return name; }
    public void SetName(string value) { name = value; }

    public bool GetIsFilled() { return isFilled; }
    public void SetIsFilled(bool value) { isFilled = value; }

    public int GetPageNumber() { return pageNumber; }
    public void SetPageNumber(int value) { pageNumber = value; }

    public bool GetIsSaved() { return isSaved; }
    public void SetIsSaved(bool value) { isSaved = value; }

    /// <summary>
    /// Until the table is full, items go to the first empty slot and the thumbnail is ignored; once
    /// full, the item replaces the slot at the thumbnail's index.
    /// </summary>
    public void AddPage(ThumbnailItem thumbnail, LayoutItem item)
    {
        if (!GetIsFilled())
        {
            int slot = FindFreeSlot();
            GetPages()[slot] = item;
            return;
        }
        GetPages()[thumbnail.GetIndex()] = item;
    }

    /// <summary>
    /// Probes keys 1 up to the slot count in order. With three slots where 1 and 2 are taken, it
    /// reaches 3, marks the batch filled because 3 is the last position, and returns 3. It returns
    /// 0 when every slot is taken.
    /// </summary>
    private int FindFreeSlot()
    {
        int position = 0;
        foreach (object key in GetPages().Keys)
        {
            position++;
            object value = GetPages()[position];
            if (position == GetPages().Keys.Count)
                SetIsFilled(true);
            if (value == null)
                return position;
        }
        return 0;
    }

    internal void DeletePageFiles()
    {
        foreach (LayoutItem item in GetPages().Values)
        {
            if (item != null)
                AppHelper.Session.UpdateResource(item.GetPath().Replace(StringResources.Get(-108804552), string.Empty), 0);
        }
    }

    internal void ClearPages()
    {
        // Keys are copied first because assigning through the indexer while enumerating Keys would
        // throw. Nulling entries before swapping in a new table also clears a table shared with a
        // clone.
        foreach (int key in new ArrayList(GetPages().Keys))
        {
            GetPages()[key] = null;
        }
        SetPages(new Hashtable());
    }

    internal void ReleasePages()
    {
    }

    /// <summary>
    /// Keeps the key and leaves the filled flag unchanged.
    /// </summary>
    internal void RemovePage(int index)
    {
        GetPages()[index] = null;
    }

    public void CalculateDimensions(Graphics graphics)
    {
        Math.Round(GetDocument().GetCellWidth() / 10d * 0.393701 * 150d);
        Math.Round(GetDocument().GetCellHeight() / 10d * 0.393701 * 150d);
    }

    public void SaveIfFilled()
    {
        if (GetIsFilled())
            ImageExporter.RenderAndSave(GetDocument(), GetPages(), GetFilePath(), GetIsFilled());
    }

    public void SaveAll()
    {
        ImageExporter.RenderAndSave(GetDocument(), GetPages(), GetFilePath(), GetIsFilled());
    }

    public void DeleteSavedFile()
    {
        try
        {
            ImageExporter.DeleteFile(GetFilePath());
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// An empty table counts as fully loaded.
    /// </summary>
    internal bool AllPagesLoaded()
    {
        foreach (object value in GetPages().Values)
        {
            if (value == null)
                return false;
        }
        return true;
    }

    internal LayoutItem ToScanItem()
    {
        PrintJob service = IXRIVEX.Auxiliar.Controllers.ServicesController.Controller.GetFullServiceBy(GetServiceInfo());
        // The name is the last path segment after either kind of slash, so C:\out\p1.jpg gives
        // p1.jpg.
        return new LayoutItem(GetFilePath().Replace('\\', '/').Split('/').Last(), GetFilePath(), GetPageNumber(), service);
    }

    /// <summary>
    /// The constructor rebuilds path, template and a fresh table, which is then replaced by this
    /// batch's own table, so both share slots; filled, saved and page number are not copied.
    /// </summary>
    public ScanBatch Clone()
    {
        ScanBatch copy = new ScanBatch(GetDocument(), GetNumber(), GetName(), GetServiceInfo());
        copy.SetPages(GetPages());
        return copy;
    }

    public override string ToString()
    {
        return GetNumber().ToString() + StringResources.Get(-108799485) + GetFilePath();
    }
}
