/*
 * Keeps the state of one print session: working folders named from the session's start time, a
 * table of layout items and a table of numbered pages, one of which is current, plus a template
 * job chosen by print mode. The constructor derives every folder path from the session id, creates
 * the folders and loads the template; pages are then added, selected, renumbered and removed,
 * resources registered or updated, and a report file written into the work folder. ImageAdjuster
 * turns adjustment values given in hundredths into GDI+ color matrices and Gaussian filters
 * applied to bitmaps read from disk. FileLogger appends timestamped text to log files and sends
 * any failed write to a dated fallback file.
 */
using System;

public sealed class PresentationSession
{
	/// <summary>
	/// Layout items keyed by file name when added through UpdateResource and by path through
	/// RegisterResource and LoadResources; FindResource and IsResourceUsed search the values, not
	/// the keys.
	/// </summary>
	private System.Collections.Hashtable resources;

	/// <summary>
	/// ScanBatch pages keyed by their number from 1 to Count; navigation, renumbering and AddPage
	/// all rely on the keys having no gaps.
	/// </summary>
	private System.Collections.Hashtable pages;

	/// <summary>
	/// Must be set before ChangeTemplate, AttachResource, MarkPageModified, NextPage, PreviousPage
	/// or a Lote-mode FindResource is called, since each dereferences it.
	/// </summary>
	private ScanBatch currentPage;

	private int position;

	private string workFolder;

	private string outputFolder;

	private string inputFolder;

	private string processedFolder;

	private string templateFolder;

	private string backupFolder;

	private string activeFolder;

	private string logFolder;

	private string reportFolder;

	private string reportFile;

	private DateTime startTime;

	/// <summary>
	/// Decides the branch taken by FindResource, WriteReport, IsResourceUsed and ClearResources,
	/// and the key used to load the template.
	/// </summary>
	private PrintMode mode;

	private string sessionId;

	private PrintJob template;

	/// <summary>
	/// Raised by MarkPageModified and lowered by RemovePage.
	/// </summary>
	private int activeCount;

	// Running count of the pages added, so a page name never repeats within the session.
	private int pagesAdded;

	/// <summary>
	/// Folder-name parts read once by the static constructor; they also act as markers that
	/// ToRelativePath, FindMatchingFile, GetRootPath and GetDisplayPath swap for one another inside
	/// paths.
	/// </summary>
	public static string DefaultFolderName;

	public static string RootMarker;

	public static string RelativeMarker;

	public static string BatchTag;

	public static string CleanMarker;

	public System.Collections.Hashtable Resources()
	{
		return resources;
	}

	public void Resources(System.Collections.Hashtable value)
	{
		resources = value;
	}

	public System.Collections.Hashtable Pages()
	{
		return pages;
	}

	public void Pages(System.Collections.Hashtable value)
	{
		pages = value;
	}

	public ScanBatch CurrentPage()
	{
		return currentPage;
	}

	public void CurrentPage(ScanBatch value)
	{
		currentPage = value;
	}

	public int Position()
	{
		return position;
	}

	public void Position(int value)
	{
		position = value;
	}

	public string WorkFolder()
	{
		return workFolder;
	}

	public void WorkFolder(string value)
	{
		workFolder = value;
	}

	public string OutputFolder()
	{
		return outputFolder;
	}

	public void OutputFolder(string value)
	{
		outputFolder = value;
	}

	public string InputFolder()
	{
		return inputFolder;
	}

	public void InputFolder(string value)
	{
		inputFolder = value;
	}

	public string ProcessedFolder()
	{
		return processedFolder;
	}

	public void ProcessedFolder(string value)
	{
		processedFolder = value;
	}

	public string TemplateFolder()
	{
		return templateFolder;
	}

	public void TemplateFolder(string value)
	{
		templateFolder = value;
	}

	public string BackupFolder()
	{
		return backupFolder;
	}

	public void BackupFolder(string value)
	{
		backupFolder = value;
	}

	public string ActiveFolder()
	{
		return activeFolder;
	}

	public void ActiveFolder(string value)
	{
		activeFolder = value;
	}

	public string LogFolder()
	{
		return logFolder;
	}

	public void LogFolder(string value)
	{
		logFolder = value;
	}

	public string ReportFolder()
	{
		return reportFolder;
	}

	public void ReportFolder(string value)
	{
		reportFolder = value;
	}

	public string ReportFile()
	{
		return reportFile;
	}

	public void ReportFile(string value)
	{
		reportFile = value;
	}

	public DateTime StartTime()
	{
		return startTime;
	}

	public void StartTime(DateTime value)
	{
		startTime = value;
	}

	public PrintMode Mode()
	{
		return mode;
	}

	public void Mode(PrintMode value)
	{
		mode = value;
	}

	public string SessionId()
	{
		return sessionId;
	}

	public void SessionId(string value)
	{
		sessionId = value;
	}

	public PrintJob Template()
	{
		return template;
	}

	public void Template(PrintJob value)
	{
		template = value;
	}

	public int ActiveCount()
	{
		return activeCount;
	}

	public void ActiveCount(int value)
	{
		activeCount = value;
	}

	public PresentationSession(PrintMode mode)
	{
		// StartTime comes first because SessionId is formatted from it, and every folder below
		// appends to an earlier one, so these assignments must keep this order.
		StartTime(DateTime.Now);
		SessionId(StartTime().ToString(StringResources.Get(-108804679)));
		// Each session gets its own folder under the sessions root; two sessions whose formatted
		// start times match would share one.
		WorkFolder(AppHelper.SessionsRoot + StringResources.Get(-108804770) + SessionId() + StringResources.Get(-108804770));
		OutputFolder(WorkFolder() + DefaultFolderName + StringResources.Get(-108804770));
		InputFolder(OutputFolder() + RootMarker + StringResources.Get(-108804770));
		ProcessedFolder(OutputFolder() + RelativeMarker + StringResources.Get(-108804770));
		TemplateFolder(OutputFolder() + BatchTag + StringResources.Get(-108804770));
		BackupFolder(OutputFolder() + CleanMarker + StringResources.Get(-108804770));
		// The active folder is the template folder in Lote mode and the input folder otherwise.
		ActiveFolder((mode == PrintMode.Lote) ? TemplateFolder() : InputFolder());
		// These three are only paths; CreateFolders does not create the log or report folders.
		LogFolder(OutputFolder() + StringResources.Get(-108804762));
		ReportFolder(WorkFolder() + StringResources.Get(-108804755));
		ReportFile(WorkFolder() + StringResources.Get(-108804744));
		// Mode is stored before LoadTemplate runs because the template is looked up by Mode().
		Resources(new System.Collections.Hashtable());
		Mode(mode);
		Pages(new System.Collections.Hashtable());
		// Folders are created before the template lookup, so they exist even if that lookup
		// throws.
		CreateFolders();
		LoadTemplate();
	}

	/// <summary>
	/// Runs before any instance is built, so the markers are ready when the instance constructor
	/// composes paths from them.
	/// </summary>
	static PresentationSession()
	{
		DefaultFolderName = StringResources.Get(-108804848);
		RootMarker = StringResources.Get(-108804828);
		RelativeMarker = StringResources.Get(-108804811);
		BatchTag = StringResources.Get(-108805647);
		CleanMarker = StringResources.Get(-108804412);
	}

	/// <summary>
	/// Reads the entry for the current mode from the default services collection and keeps it as
	/// the job that new layout items receive.
	/// </summary>
	private void LoadTemplate()
	{
		Template((PrintJob)IXRIVEX.Auxiliar.Controllers.ServicesController.Controller.GetDefaultServices()[Mode()]);
	}

	private void CreateFolders()
	{
		// Only the work folder is checked: if it already exists, none of the subfolders are
		// created, even when some are missing. CreateDirectory also creates any missing parent
		// folders.
		if (!new System.IO.DirectoryInfo(WorkFolder()).Exists)
		{
			System.IO.Directory.CreateDirectory(WorkFolder());
			System.IO.Directory.CreateDirectory(OutputFolder());
			System.IO.Directory.CreateDirectory(InputFolder());
			System.IO.Directory.CreateDirectory(ProcessedFolder());
			System.IO.Directory.CreateDirectory(TemplateFolder());
			System.IO.Directory.CreateDirectory(BackupFolder());
		}
	}

	/// <summary>
	/// Reuses the page TemplateLookup finds for the current document and job, falling back to the
	/// job's batch portrait page, then stores the current page back under its number.
	/// </summary>
	internal void ChangeTemplate(PrintJob job)
	{
		PhotoPage page = TemplateLookup.FindTemplateBackup(CurrentPage().GetDocument(), job);
		if (page == null)
		{
			page = job.GetBatchPortraitPage();
		}
		CurrentPage().SetServiceInfo(job);
		CurrentPage().SetDocument(page);
		Pages()[CurrentPage().GetNumber()] = CurrentPage();
	}

	/// <summary>
	/// Hashtable's indexer returns null for a missing key, so selecting an absent number makes the
	/// current page null.
	/// </summary>
	public void SelectPage(int number)
	{
		CurrentPage((ScanBatch)Pages()[number]);
	}

	/// <summary>
	/// Registers the thumbnail's image source with one copy, keyed by that path once
	/// RegisterResource strips its marker, and adds the thumbnail with the resulting item to the
	/// current page.
	/// </summary>
	internal void AttachResource(App.Printing.ThumbnailItem thumbnail)
	{
		LayoutItem item = RegisterResource(thumbnail.ThumbnailImage.Source.ToString(), 1);
		CurrentPage().AddPage(thumbnail, item);
	}

	/// <summary>
	/// Rebuilds the resource table from the pages: each page's file path is the key, and the name
	/// is the last segment after backslashes become slashes, so "C:\a\b.png" gives "b.png". Two
	/// pages with the same file path make Add throw on the duplicate key.
	/// </summary>
	internal void LoadResources(PrintJob job)
	{
		Resources(new System.Collections.Hashtable());
		foreach (ScanBatch page in Pages().Values)
		{
			Resources().Add(page.GetFilePath(), new LayoutItem(System.Linq.Enumerable.Last<string>(page.GetFilePath().Replace('\\', '/').Split(new char[1] { '/' })), page.GetFilePath(), 1, job));
		}
	}

	public void ReloadCurrentPage()
	{
		if (CurrentPage() == null)
		{
			return;
		}
		// Shifts later pages down over the current page's number, then selects what now holds that
		// number, or the last page. Example: pages 1-3 with 3 current leaves Count 2 and selects
		// page 2; with one page, key 0 is looked up and the current page becomes null.
		RenumberPagesFrom(CurrentPage().GetNumber());
		int number = ((CurrentPage().GetNumber() <= Pages().Count) ? CurrentPage().GetNumber() : Pages().Count);
		CurrentPage((ScanBatch)Pages()[number]);
	}

	/// <summary>
	/// Same steps as ReloadCurrentPage for the given page, then deletes its saved file and lowers
	/// ActiveCount; the page's number has to match its key for the right entry to be dropped.
	/// </summary>
	public void RemovePage(ScanBatch page)
	{
		if (page != null)
		{
			RenumberPagesFrom(page.GetNumber());
			int number = ((page.GetNumber() <= Pages().Count) ? page.GetNumber() : Pages().Count);
			CurrentPage((ScanBatch)Pages()[number]);
			page.DeleteSavedFile();
			ActiveCount(ActiveCount() - 1);
		}
	}

	internal void RenumberPagesFrom(int number)
	{
		// Pages are keyed 1..Count with no gaps. Each later page moves down one key and takes its
		// new number, overwriting the page at key number, and the now-duplicate last key is dropped.
		// Example: pages 1-4, number = 2 gives 2←3, 3←4, key 4 removed, leaving 1-3.
		for (int i = number; i < Pages().Count; i++)
		{
			Pages()[i] = Pages()[i + 1];
			((ScanBatch)Pages()[i]).SetNumber(i);
		}
		Pages().Remove(Pages().Count);
	}

	/// <summary>
	/// The report is a header with mode name, OS version and start time, a numbered list of paths,
	/// a numbered list of copies or page numbers, then the job's name and description, each part
	/// ended by the separator. Hashtable enumeration order is unspecified, so the numbering need
	/// not follow insertion or page order.
	/// </summary>
	public void WriteReport(PrintJob job)
	{
		string separator = StringResources.Get(-108804405);
		string header = StringResources.Get(-108804400) + separator + StringResources.Get(-108804384) + separator + StringResources.Get(-108804355) + GetModeName() + separator + StringResources.Get(-108804479) + Environment.OSVersion?.ToString() + separator + StringResources.Get(-108804463) + StartTime().ToString() + separator;
		string paths = StringResources.Get(-108804447) + separator;
		string counts = StringResources.Get(-108804432) + separator;
		int index = 1;
		// Instantanea lists resources with their copies and Lote lists pages with their page
		// numbers; any other mode leaves both lists with only their headings.
		switch (Mode())
		{
		case PrintMode.Instantanea:
			foreach (LayoutItem item in Resources().Values)
			{
				paths = paths + index + StringResources.Get(-108804541) + item.GetPath() + separator;
				counts = counts + index + StringResources.Get(-108804541) + item.GetCopies() + separator;
				index++;
			}
			break;
		case PrintMode.Lote:
			foreach (ScanBatch batch in Pages().Values)
			{
				paths = paths + index + StringResources.Get(-108804541) + batch.GetFilePath() + separator;
				counts = counts + index + StringResources.Get(-108804541) + batch.GetPageNumber() + separator;
				index++;
			}
			break;
		}
		string jobInfo = StringResources.Get(-108804533) + separator;
		jobInfo = jobInfo + StringResources.Get(-108804517) + job.GetName() + separator + StringResources.Get(-108804502) + job.GetDescription();
		string report = header + paths + counts + jobInfo;
		using System.IO.FileStream fileStream = System.IO.File.Create(ReportFile());
		byte[] bytes = new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: true).GetBytes(report);
		fileStream.Write(bytes, 0, bytes.Length);
	}

	/// <summary>
	/// Removes the whole session tree, report included; any failure is logged with the session id
	/// and not rethrown.
	/// </summary>
	internal void DeleteWorkFolder()
	{
		try
		{
			if (new System.IO.DirectoryInfo(WorkFolder()).Exists)
			{
				System.IO.Directory.Delete(WorkFolder(), recursive: true);
			}
		}
		catch (System.Exception ex)
		{
			AppHelper.LogError(StringResources.Get(-108804482) + SessionId(), this, ex);
		}
	}

	/// <summary>
	/// The Lote label is the same resource as BatchTag.
	/// </summary>
	private string GetModeName()
	{
		return Mode() switch
		{
			PrintMode.Instantanea => StringResources.Get(-108805756), 
			PrintMode.Lote => StringResources.Get(-108805647), 
			_ => string.Empty, 
		};
	}

	/// <summary>
	/// Turns every RootMarker into RelativeMarker unless RelativeMarker is already present, so a
	/// second call on its own result returns it unchanged.
	/// </summary>
	internal string ToRelativePath(string path)
	{
		if (path.Contains(RelativeMarker))
		{
			return path;
		}
		return path.Replace(RootMarker, RelativeMarker);
	}

	internal string FindMatchingFile(string filePath)
	{
		filePath.Replace('\\', '/');
		// Paths outside the sessions folder, and paths already holding the root marker, are
		// returned as given.
		if (!filePath.Contains(AppHelper.SessionsFolderName))
		{
			return filePath;
		}
		if (filePath.Contains(RootMarker))
		{
			return filePath;
		}
		string result = null;
		string[] segments = filePath.Replace('\\', '/').Split(new char[1] { '/' });
		// Removing the last segment's text strips each occurrence of it from the path, not only
		// the final one.
		string path = filePath.Replace(System.Linq.Enumerable.Last<string>(segments), string.Empty);
		path = path.Replace(RelativeMarker, RootMarker);
		System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(path);
		// Scans the folder part of filePath, with the relative marker read as the root marker, and returns
		// the first file whose name without extension occurs in filePath, or null if none matches.
		// Matching is by substring, so a short name can match a longer one.
		System.IO.FileInfo[] files = directoryInfo.GetFiles();
		foreach (System.IO.FileInfo fileInfo in files)
		{
			if (filePath.Contains(fileInfo.Name.Replace(fileInfo.Extension, string.Empty)))
			{
				result = fileInfo.FullName;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// The resource must exist, since FindResource's result is dereferenced; its stored path comes
	/// back with the relative marker turned into the root marker.
	/// </summary>
	internal string GetRootPath(string path)
	{
		return FindResource(path).GetPath().Replace(RelativeMarker, RootMarker);
	}

	/// <summary>
	/// Replaces whichever marker the stored path holds, root first, with CleanMarker. Example: a
	/// file in InputFolder maps to the same name in BackupFolder, as those folders differ only by
	/// marker when the marker appears nowhere else in the path.
	/// </summary>
	internal string GetDisplayPath(string path)
	{
		string itemPath = FindResource(path).GetPath();
		return itemPath.Contains(RootMarker) ? itemPath.Replace(RootMarker, CleanMarker) : itemPath.Replace(RelativeMarker, CleanMarker);
	}

	/// <summary>
	/// Compares only the file name part of path, case-sensitively, with item names: session
	/// resources in Instantanea, current-page items in Lote. The first match in enumeration order
	/// wins, and null comes back when nothing matches or for any other mode.
	/// </summary>
	public LayoutItem FindResource(string path)
	{
		string fileName = System.IO.Path.GetFileName(path);
		switch (Mode())
		{
		case PrintMode.Instantanea:
			foreach (LayoutItem item in Resources().Values)
			{
				if (item.GetName().Equals(fileName))
				{
					return item;
				}
			}
			break;
		case PrintMode.Lote:
			foreach (LayoutItem item in CurrentPage().GetPages().Values)
			{
				if (item != null && fileName.Equals(item.GetName()))
				{
					return item;
				}
			}
			break;
		}
		return null;
	}

	/// <summary>
	/// Always false in Lote mode. Otherwise true when any resource path contains the last segment
	/// of path as a substring, so "a.jpg" also matches a resource at ".../ba.jpg".
	/// </summary>
	internal bool IsResourceUsed(string path)
	{
		if (Mode() == PrintMode.Lote)
		{
			return false;
		}
		foreach (LayoutItem item in Resources().Values)
		{
			if (item.GetPath().Contains(System.Linq.Enumerable.Last<string>(path.Replace('\\', '/').Split(new char[1] { '/' }))))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Each item's image is released and its files deleted before the table is cleared; in Lote
	/// mode the pages are deleted from a copy of the keys, since RemovePage changes the page table.
	/// Any exception is logged and ends the clearing where it stands.
	/// </summary>
	internal void ClearResources()
	{
		try
		{
			foreach (LayoutItem value in Resources().Values)
			{
				value.ReleaseImage();
				AppHelper.DeleteItemFiles(value);
			}
			if (Mode() == PrintMode.Lote)
			{
				DeletePages(GetPageKeys());
			}
			Resources().Clear();
		}
		catch (System.Exception ex)
		{
			AppHelper.LogError(StringResources.Get(-108804582), this, ex);
		}
	}

	/// <summary>
	/// Copies the keys into a list so the table can change afterwards without breaking an
	/// enumeration.
	/// </summary>
	private System.Collections.Generic.List<int> GetPageKeys()
	{
		System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
		foreach (int key in Pages().Keys)
		{
			list.Add(key);
		}
		return list;
	}

	/// <summary>
	/// Works through the key list recursively: each call deletes the files of the page at the first
	/// listed key and passes it to RemovePage, then, if pages remain, removes that key from the
	/// table and the list and recurses. It stops when the list or the table is empty.
	/// </summary>
	private void DeletePages(System.Collections.Generic.List<int> keys)
	{
		if (keys.Count > 0 && Pages().Count > 0)
		{
			ScanBatch batch = (ScanBatch)Pages()[keys[0]];
			batch.DeletePageFiles();
			RemovePage(batch);
			if (Pages().Count > 0)
			{
				Pages().Remove(keys[0]);
				keys.Remove(keys[0]);
				DeletePages(keys);
			}
		}
	}

	/// <summary>
	/// Keys by file name alone, so "C:\pics\a.jpg" with 2 copies gives key "a.jpg", a copy at
	/// InputFolder + "a.jpg" on first use, and only a copies change on later calls. Zero or fewer
	/// copies deletes the item's files and drops the entry; any exception is logged and yields
	/// null.
	/// </summary>
	public LayoutItem UpdateResource(string path, int copies)
	{
		try
		{
			string fileName = System.Linq.Enumerable.Last<string>(path.Replace('\\', '/').Split(new char[1] { '/' }));
			string inputPath = InputFolder() + fileName;
			if (copies > 0)
			{
				if (!Resources().ContainsKey(fileName))
				{
					AppHelper.CopyFile(path.Replace(StringResources.Get(-108804552), string.Empty), inputPath);
					Resources().Add(fileName, new LayoutItem(fileName, inputPath, copies, Template()));
				}
				else
				{
					((LayoutItem)Resources()[fileName]).SetCopies(copies);
				}
				return (LayoutItem)Resources()[fileName];
			}
			AppHelper.DeleteItemFiles((LayoutItem)Resources()[fileName]);
			Resources().Remove(fileName);
			return null;
		}
		catch (System.Exception ex)
		{
			AppHelper.LogError(StringResources.Get(-108804149), this, ex);
			return null;
		}
	}

	/// <summary>
	/// Flags the current page through SetIsSaved(true) and raises ActiveCount, the counterpart of
	/// the decrement in RemovePage.
	/// </summary>
	internal void MarkPageModified()
	{
		CurrentPage().SetIsSaved(true);
		ActiveCount(ActiveCount() + 1);
	}

	internal void AddPage(PhotoPage page, PrintJob job)
	{
		// The new page takes the next key after the current count, keeping keys contiguous, and a
		// name from the running count, so that after a removal it does not take another page's
		// file. If Add throws, for example on a key that is already present, one retry is made
		// with the following number. The page is selected afterwards whichever attempt succeeded,
		// or neither.
		int number = Pages().Count + 1;
		// The name takes the count before the increment, so the first page added gets the suffix
		// 0.
		string name = StringResources.Get(-108802427) + pagesAdded++;
		try
		{
			Pages().Add(number, new ScanBatch(page, number, name, job));
		}
		catch (System.Exception ex)
		{
			AppHelper.LogError(StringResources.Get(-108804118), this, ex);
			try
			{
				number++;
				Pages().Add(number, new ScanBatch(page, number, name, job));
			}
			catch (System.Exception retryEx)
			{
				AppHelper.LogError(StringResources.Get(-108804223), this, retryEx);
			}
		}
		SelectPage(number);
	}

	/// <summary>
	/// Unlike UpdateResource, this keys by the full path with the marker resource removed, copies
	/// no file, and takes the item name from the path as given. Zero or fewer copies deletes the
	/// item's files and drops the entry, returning null.
	/// </summary>
	public LayoutItem RegisterResource(string path, int copies)
	{
		string fileName = System.IO.Path.GetFileName(path);
		path = path.Replace(StringResources.Get(-108804552), string.Empty);
		if (copies > 0)
		{
			if (!Resources().ContainsKey(path))
			{
				Resources().Add(path, new LayoutItem(fileName, path, copies, Template()));
			}
			else
			{
				((LayoutItem)Resources()[path]).SetCopies(copies);
			}
			return (LayoutItem)Resources()[path];
		}
		AppHelper.DeleteItemFiles((LayoutItem)Resources()[path]);
		Resources().Remove(path);
		return null;
	}

	public ScanBatch NextPage()
	{
		// Advances only while the number is below Count, so at the last page the same page comes
		// back; PreviousPage stops at page 1 the same way. Both depend on the current page's
		// number matching its key.
		int number = CurrentPage().GetNumber();
		if (number < Pages().Count)
		{
			number++;
			CurrentPage((ScanBatch)Pages()[number]);
		}
		return CurrentPage();
	}

	public ScanBatch PreviousPage()
	{
		int number = CurrentPage().GetNumber();
		if (number > 1)
		{
			number--;
			CurrentPage((ScanBatch)Pages()[number]);
		}
		return CurrentPage();
	}

	/// <summary>
	/// Copies the source into InputFolder when no file of that name is there and returns that path.
	/// If it is already there, the same name under ProcessedFolder, the root marker swapped for the
	/// relative one, is returned when that file exists, else the input path.
	/// </summary>
	internal string LocateFile(string sourcePath)
	{
		string fileName = System.IO.Path.GetFileName(sourcePath);
		string inputPath = InputFolder() + fileName;
		if (!System.IO.File.Exists(inputPath))
		{
			AppHelper.CopyFile(sourcePath.Replace(StringResources.Get(-108804552), string.Empty), inputPath);
		}
		else
		{
			string relativePath = ToRelativePath(inputPath);
			if (System.IO.File.Exists(relativePath))
			{
				return relativePath;
			}
		}
		return inputPath;
	}
}
public sealed class ImageAdjuster
{
	/// <summary>
	/// These fields arrive in the caller's units and NormalizeAdjustments overwrites them with
	/// matrix factors, so they must be set again through SetAdjustments before each
	/// ApplyAdjustments call.
	/// </summary>
	public float redScale;

	public float greenScale;

	public float blueScale;

	public float contrast;

	public float saturation;

	public float brightness;

	/// <summary>
	/// Written only by NormalizeAdjustments as half of one minus the normalised contrast, and read
	/// by CalculateBrightnessOffset; contrast 50 gives 1.5 and an offset of -0.25.
	/// </summary>
	public float contrastOffset;

	private bool isGrayscale;

	private bool isSepia;

	public bool IsGrayscale()
	{
		return isGrayscale;
	}

	internal void IsGrayscale(bool value)
	{
		isGrayscale = value;
	}

	public bool IsSepia()
	{
		return isSepia;
	}

	internal void IsSepia(bool value)
	{
		isSepia = value;
	}

	public ImageAdjuster()
	{
		redScale = 1f;
		greenScale = 1f;
		blueScale = 1f;
		contrast = 1f;
		saturation = 0f;
		brightness = 0f;
		contrastOffset = 0f;
	}

	/// <summary>
	/// Parameters come in red, blue, green order. Each conditional keeps the old value only when it
	/// already equals the new one, so every value ends up replaced; a brightness of exactly 1 is
	/// then stored as 0. contrastOffset is left as it was.
	/// </summary>
	public void SetAdjustments(float red, float blue, float green, float newBrightness, float newContrast, float newSaturation, bool sepia, bool grayscale)
	{
		redScale = ((redScale == red) ? redScale : red);
		blueScale = ((blueScale == blue) ? blueScale : blue);
		greenScale = ((greenScale == green) ? greenScale : green);
		brightness = ((brightness == newBrightness) ? brightness : newBrightness);
		contrast = ((contrast == newContrast) ? contrast : newContrast);
		saturation = ((saturation == newSaturation) ? saturation : newSaturation);
		brightness = ((brightness == 1f) ? 0f : brightness);
		IsSepia(sepia);
		IsGrayscale(grayscale);
	}

	internal static System.Drawing.Bitmap LoadBitmap(string path)
	{
		// The copy is taken and the file's image disposed, so the file is not left locked.
		using System.Drawing.Image image = System.Drawing.Image.FromFile(path);
		return new System.Drawing.Bitmap(image);
	}

	/// <summary>
	/// The bitmap is drawn onto itself through a matrix where each output color channel is 0.33R +
	/// 0.59G + 0.11B and alpha passes through; pure red at 255 becomes about 84 in all three
	/// channels. The caller owns the returned bitmap.
	/// </summary>
	public System.Drawing.Bitmap ToGrayscale(string path)
	{
		System.Drawing.Bitmap bitmap = LoadBitmap(path);
		using System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
		using System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
		int width = bitmap.Width;
		int height = bitmap.Height;
		System.Drawing.Imaging.ColorMatrix newColorMatrix = new System.Drawing.Imaging.ColorMatrix(new float[5][]
		{
			new float[5] { 0.33f, 0.33f, 0.33f, 0f, 0f },
			new float[5] { 0.59f, 0.59f, 0.59f, 0f, 0f },
			new float[5] { 0.11f, 0.11f, 0.11f, 0f, 0f },
			new float[5] { 0f, 0f, 0f, 1f, 0f },
			new float[5] { 0f, 0f, 0f, 0f, 1f }
		});
		imageAttributes.SetColorMatrix(newColorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
		graphics.DrawImage(bitmap, new System.Drawing.Rectangle(0, 0, width, height), 0, 0, width, height, System.Drawing.GraphicsUnit.Pixel, imageAttributes);
		return bitmap;
	}

	/// <summary>
	/// Output red is 0.393R + 0.769G + 0.189B, green 0.349R + 0.686G + 0.168B and blue 0.272R +
	/// 0.534G + 0.131B. White sums to about 1.35, 1.20 and 0.94, so red and green clip at full and
	/// blue lands near 239.
	/// </summary>
	public System.Drawing.Bitmap ToSepia(string path)
	{
		System.Drawing.Bitmap bitmap = LoadBitmap(path);
		using System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
		using System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
		int width = bitmap.Width;
		int height = bitmap.Height;
		System.Drawing.Imaging.ColorMatrix newColorMatrix = new System.Drawing.Imaging.ColorMatrix(new float[5][]
		{
			new float[5] { 0.393f, 0.349f, 0.272f, 0f, 0f },
			new float[5] { 0.769f, 0.686f, 0.534f, 0f, 0f },
			new float[5] { 0.189f, 0.168f, 0.131f, 0f, 0f },
			new float[5] { 0f, 0f, 0f, 1f, 0f },
			new float[5] { 0f, 0f, 0f, 0f, 1f }
		});
		imageAttributes.SetColorMatrix(newColorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
		graphics.DrawImage(bitmap, new System.Drawing.Rectangle(0, 0, width, height), 0, 0, width, height, System.Drawing.GraphicsUnit.Pixel, imageAttributes);
		return bitmap;
	}

	/// <summary>
	/// The identity matrix leaves every pixel as it is, so the result is an in-memory copy of the
	/// file's image.
	/// </summary>
	internal System.Drawing.Bitmap CopyBitmap(string path)
	{
		System.Drawing.Bitmap bitmap = LoadBitmap(path);
		using System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
		using System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
		int width = bitmap.Width;
		int height = bitmap.Height;
		System.Drawing.Imaging.ColorMatrix newColorMatrix = new System.Drawing.Imaging.ColorMatrix(new float[5][]
		{
			new float[5] { 1f, 0f, 0f, 0f, 0f },
			new float[5] { 0f, 1f, 0f, 0f, 0f },
			new float[5] { 0f, 0f, 1f, 0f, 0f },
			new float[5] { 0f, 0f, 0f, 1f, 0f },
			new float[5] { 0f, 0f, 0f, 0f, 1f }
		});
		imageAttributes.SetColorMatrix(newColorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
		graphics.DrawImage(bitmap, new System.Drawing.Rectangle(0, 0, width, height), 0, 0, width, height, System.Drawing.GraphicsUnit.Pixel, imageAttributes);
		return bitmap;
	}

	public System.Drawing.Bitmap ApplyAdjustments(string path)
	{
		// Sepia takes priority over grayscale as the base image; without either, the file is
		// loaded unchanged.
		NormalizeAdjustments();
		System.Drawing.Bitmap bitmap = (IsSepia() ? ToSepia(path) : ((!IsGrayscale()) ? LoadBitmap(path) : ToGrayscale(path)));
		using System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
		using System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
		int width = bitmap.Width;
		int height = bitmap.Height;
		// Luminance weights scaled by one minus saturation. Example: saturation 50 becomes 1.5,
		// redWeight is -0.1543 and redGain 1.3457 with neutral scale and contrast, while the
		// negative mixes push the channels apart. With saturation 0 only scale times contrast
		// remains on the diagonal.
		float redWeight = (1f - saturation) * 0.3086f;
		float greenWeight = (1f - saturation) * 0.6094f;
		float blueWeight = (1f - saturation) * 0.082f;
		float redGain = ((saturation != 0f) ? (redScale * contrast * (redWeight + saturation)) : (redScale * contrast));
		float greenGain = ((saturation != 0f) ? (greenScale * contrast * (greenWeight + saturation)) : (greenScale * contrast));
		float blueGain = ((saturation != 0f) ? (blueScale * contrast * (blueWeight + saturation)) : (blueScale * contrast));
		float redMix = ((saturation != 0f) ? (contrast * redWeight) : 0f);
		float greenMix = ((saturation != 0f) ? (contrast * greenWeight) : 0f);
		float blueMix = ((saturation != 0f) ? (contrast * blueWeight) : 0f);
		brightness = ((brightness == 1f) ? 0f : brightness);
		// The offset goes in the fifth row, so it is added to the red, green and blue outputs and
		// leaves alpha alone.
		float brightnessOffset = CalculateBrightnessOffset();
		System.Drawing.Imaging.ColorMatrix newColorMatrix = new System.Drawing.Imaging.ColorMatrix(new float[5][]
		{
			new float[5] { redGain, redMix, redMix, 0f, 0f },
			new float[5] { greenMix, greenGain, greenMix, 0f, 0f },
			new float[5] { blueMix, blueMix, blueGain, 0f, 0f },
			new float[5] { 0f, 0f, 0f, 1f, 0f },
			new float[5] { brightnessOffset, brightnessOffset, brightnessOffset, 0f, 1f }
		});
		imageAttributes.SetColorMatrix(newColorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
		graphics.DrawImage(bitmap, new System.Drawing.Rectangle(0, 0, width, height), 0, 0, width, height, System.Drawing.GraphicsUnit.Pixel, imageAttributes);
		return bitmap;
	}

	internal System.Drawing.Bitmap ApplyBlurOrSharpen(System.Drawing.Bitmap bitmap, float strength)
	{
		// Positive strength sharpens and negative strength blurs, both in place on bitmap. Zero returns
		// the bitmap untouched.
		if (strength == 0f)
		{
			return bitmap;
		}
		if (strength > 0f)
		{
			// Both filters take their sigma from the magnitude of strength, so -40 blurs with the
			// sigma that 40 sharpens with.
			new Accord.Imaging.Filters.GaussianSharpen(GetFilterSigma(strength)).ApplyInPlace(bitmap);
		}
		else
		{
			new Accord.Imaging.Filters.GaussianBlur(GetFilterSigma(strength)).ApplyInPlace(bitmap);
		}
		return bitmap;
	}

	/// <summary>
	/// Maps positive brightness b to b/100 + 1 and negative b to b/100, contrast c to c/100 + 1
	/// with its offset, nonzero saturation s to s/100 + 1 and each nonzero scale to s/100 + 1; zero
	/// contrast and scales become 1. Zero saturation stays 0, which ApplyAdjustments reads as
	/// unchanged colour.
	/// </summary>
	public void NormalizeAdjustments()
	{
		if (brightness > 0f)
		{
			brightness = brightness / 100f + 1f;
		}
		if (brightness < 0f)
		{
			brightness /= 100f;
		}
		if (contrast == 0f)
		{
			contrast = 1f;
			contrastOffset = 0f;
		}
		else
		{
			contrast = contrast / 100f + 1f;
			contrastOffset = (1f - contrast) / 2f;
		}
		if (saturation > 0f)
		{
			saturation = saturation / 100f + 1f;
		}
		if (saturation < 0f)
		{
			// An input of -100 would reach exactly 0 and so be read as unchanged colour, so it is
			// set to 0.099 and stays on the weighted path.
			saturation = saturation / 100f + 1f;
			if (saturation == 0f)
			{
				saturation = 99f / 1000f;
			}
		}
		if (redScale == 0f)
		{
			redScale = 1f;
		}
		else
		{
			redScale = redScale / 100f + 1f;
		}
		if (greenScale == 0f)
		{
			greenScale = 1f;
		}
		else
		{
			greenScale = greenScale / 100f + 1f;
		}
		if (blueScale == 0f)
		{
			blueScale = 1f;
		}
		else
		{
			blueScale = blueScale / 100f + 1f;
		}
	}

	/// <summary>
	/// Contrast 1 uses brightness, minus 1 when above 1; above 1 it is contrastOffset plus
	/// brightness, minus 1 when above 0; below 1 twice contrastOffset plus brightness, minus 1 when
	/// above 1. Example: inputs contrast 50 and brightness 20 give -0.25 + 1.2 - 1 = -0.05.
	/// </summary>
	private float CalculateBrightnessOffset()
	{
		float offset = 0f;
		if (contrast == 1f)
		{
			offset = brightness;
			offset = ((offset > 1f) ? (offset - 1f) : offset);
		}
		else if (contrast > 1f)
		{
			offset = contrastOffset + brightness;
			offset = ((offset > 0f) ? (offset - 1f) : offset);
		}
		else
		{
			offset = contrastOffset * 2f + brightness;
			offset = ((offset > 1f) ? (offset - 1f) : offset);
		}
		return offset;
	}

	private double GetFilterSigma(float strength)
	{
		// Maps strength to a Gaussian sigma as |strength| × 0.055 - 0.5. Example: 100 gives 5.0 and 20
		// gives 0.6. Very small strengths give a sigma at or below zero.
		return Convert.ToDouble(System.Math.Abs(strength) * 5.5f / 100f - 0.5f);
	}

	/// <summary>
	/// True only when scales, contrast, saturation and brightness are all exactly zero, the raw
	/// inputs for no change; a new instance or values after NormalizeAdjustments give false.
	/// </summary>
	internal bool IsIdentity()
	{
		if (redScale == 0f && greenScale == 0f && blueScale == 0f && contrast == 0f && saturation == 0f)
		{
			return brightness == 0f;
		}
		return false;
	}

	/// <summary>
	/// Reports the values as they stand, so the output differs before and after
	/// NormalizeAdjustments.
	/// </summary>
	internal string BuildDescription(string label)
	{
		return StringResources.Get(-108799013) + label + StringResources.Get(-108798996) + brightness + StringResources.Get(-108799098) + contrast + StringResources.Get(-108799083) + saturation + StringResources.Get(-108799071) + redScale + StringResources.Get(-108799053) + greenScale + StringResources.Get(-108799166) + blueScale + StringResources.Get(-108799148) + contrastOffset;
	}

	public bool UsesCustomMatrix()
	{
		return !IsSepia() && !IsGrayscale();
	}
}
internal sealed class FileLogger
{
	/// <summary>
	/// LineBreak is the same resource as the report separator in PresentationSession.
	/// </summary>
	public static string LineBreak = StringResources.Get(-108804405);

	public static string LogTag = StringResources.Get(-108804182);

	/// <summary>
	/// Prefix of the fallback file; each catch block appends a formatted time and an ending to it.
	/// </summary>
	public static string FallbackLogPath = AppHelper.LogRoot + StringResources.Get(-108804164);

	public FileLogger()
	{
	}

	/// <summary>
	/// Creates an empty file when none exists, printing any error to the console, and returns
	/// whether the file exists afterwards; a missing folder makes creation fail and the result
	/// false.
	/// </summary>
	private static bool EnsureFileExists(string path)
	{
		if (!System.IO.File.Exists(path))
		{
			try
			{
				System.IO.File.Open(path, System.IO.FileMode.OpenOrCreate).Close();
			}
			catch (System.Exception ex)
			{
				System.Console.Write(ex.GetBaseException());
			}
		}
		return System.IO.File.Exists(path);
	}

	public static void ShowMessage(string message)
	{
		System.Windows.MessageBox.Show(message);
	}

	/// <summary>
	/// Appends time, sender type and message by reading the whole file and writing it back, so each
	/// call costs time in proportion to the file's size. When the file cannot be created nothing is
	/// written; only exceptions thrown during the write go to the fallback file.
	/// </summary>
	public static void WriteLog(string file, string message, object sender)
	{
		try
		{
			if (EnsureFileExists(file))
			{
				string senderName = string.Empty;
				// A null sender leaves the sender part of the line empty.
				if (sender != null)
				{
					senderName = StringResources.Get(-108799485) + sender.GetType();
				}
				string line = System.DateTime.Now.ToString() + senderName + StringResources.Get(-108804275) + message;
				string content = System.IO.File.ReadAllText(file);
				content = content + line + LineBreak;
				System.IO.File.WriteAllText(file, content);
				System.Console.WriteLine(line);
			}
		}
		catch (System.Exception ex)
		{
			WriteError(FallbackLogPath + System.DateTime.Now.ToString(StringResources.Get(-108804270)) + StringResources.Get(-108804254), message, ex);
		}
	}

	/// <summary>
	/// Appends a rule line, a start heading with the time and another rule line, using the same
	/// read-and-rewrite append as WriteLog.
	/// </summary>
	public static void WriteBanner(string file)
	{
		try
		{
			if (EnsureFileExists(file))
			{
				string entry = StringResources.Get(-108804247) + LineBreak + StringResources.Get(-108804317) + System.DateTime.Now.ToString() + LineBreak + StringResources.Get(-108804247);
				string content = System.IO.File.ReadAllText(file);
				content = content + entry + LineBreak;
				System.IO.File.WriteAllText(file, content);
				System.Console.WriteLine(entry);
			}
		}
		catch (System.Exception ex)
		{
			WriteError(FallbackLogPath + System.DateTime.Now.ToString(StringResources.Get(-108804270)) + StringResources.Get(-108804254), StringResources.Get(-108804289), ex);
		}
	}

	/// <summary>
	/// Same as WriteBanner with the closing heading in its place; failures go to the same fallback
	/// with the same message.
	/// </summary>
	public static void WriteFooter(string file)
	{
		try
		{
			if (EnsureFileExists(file))
			{
				string entry = StringResources.Get(-108804247) + LineBreak + StringResources.Get(-108791604) + System.DateTime.Now.ToString() + LineBreak + StringResources.Get(-108804247);
				string content = System.IO.File.ReadAllText(file);
				content = content + entry + LineBreak;
				System.IO.File.WriteAllText(file, content);
				System.Console.WriteLine(entry);
			}
		}
		catch (System.Exception ex)
		{
			WriteError(FallbackLogPath + System.DateTime.Now.ToString(StringResources.Get(-108804270)) + StringResources.Get(-108804254), StringResources.Get(-108804289), ex);
		}
	}

	/// <summary>
	/// Creates the file whether or not it exists, then appends time, message and the exception's
	/// full text; any failure here is only printed to the console, so it is never passed on to the
	/// caller.
	/// </summary>
	public static void WriteError(string file, string message, System.Exception exception)
	{
		try
		{
			System.IO.File.Open(file, System.IO.FileMode.OpenOrCreate).Close();
			string entry = System.DateTime.Now.ToString() + StringResources.Get(-108791590) + message + LineBreak + exception.ToString();
			string content = System.IO.File.ReadAllText(file);
			content = content + entry + LineBreak;
			System.IO.File.WriteAllText(file, content);
			System.Console.WriteLine(entry);
		}
		catch (System.Exception ex)
		{
			System.Console.WriteLine(ex.GetBaseException());
		}
	}
}
