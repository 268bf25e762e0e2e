using System;

public sealed class PresentationSession
{
	private System.Collections.Hashtable resources;

	private System.Collections.Hashtable pages;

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

	private PrintMode mode;

	private string sessionId;

	private PrintJob template;

	private int activeCount;

	// Running count of the pages added, so a page name never repeats within the session.
	private int pagesAdded;

	public static string DefaultFolderName;

	public static string RootMarker;

	public static string RelativeMarker;

	public static string BatchTag;

	public static string CleanMarker;

	public System.Collections.Hashtable Resources2()
	{
		return resources;
	}

	public void Resources2(System.Collections.Hashtable f)
	{
		resources = f;
	}

	public System.Collections.Hashtable Pages2()
	{
		return pages;
	}

	public void Pages2(System.Collections.Hashtable f)
	{
		pages = f;
	}

	public ScanBatch CurrentPage()
	{
		return currentPage;
	}

	public void CurrentPage(ScanBatch f)
	{
		currentPage = f;
	}

	public int Position()
	{
		return position;
	}

	public void Position(int f)
	{
		position = f;
	}

	public string WorkFolder()
	{
		return workFolder;
	}

	public void WorkFolder(string f)
	{
		workFolder = f;
	}

	public string OutputFolder()
	{
		return outputFolder;
	}

	public void OutputFolder(string f)
	{
		outputFolder = f;
	}

	public string InputFolder()
	{
		return inputFolder;
	}

	public void InputFolder(string f)
	{
		inputFolder = f;
	}

	public string ProcessedFolder()
	{
		return processedFolder;
	}

	public void ProcessedFolder(string f)
	{
		processedFolder = f;
	}

	public string TemplateFolder()
	{
		return templateFolder;
	}

	public void TemplateFolder(string f)
	{
		templateFolder = f;
	}

	public string BackupFolder()
	{
		return backupFolder;
	}

	public void BackupFolder(string f)
	{
		backupFolder = f;
	}

	public string ActiveFolder()
	{
		return activeFolder;
	}

	public void ActiveFolder(string f)
	{
		activeFolder = f;
	}

	public string LogFolder()
	{
		return logFolder;
	}

	public void LogFolder(string f)
	{
		logFolder = f;
	}

	public string ReportFolder()
	{
		return reportFolder;
	}

	public void ReportFolder(string f)
	{
		reportFolder = f;
	}

	public string ReportFile()
	{
		return reportFile;
	}

	public void ReportFile(string f)
	{
		reportFile = f;
	}

	public DateTime StartTime()
	{
		return startTime;
	}

	public void StartTime(DateTime f)
	{
		startTime = f;
	}

	public PrintMode Mode()
	{
		return mode;
	}

	public void Mode(PrintMode f)
	{
		mode = f;
	}

	public string SessionId()
	{
		return sessionId;
	}

	public void SessionId(string f)
	{
		sessionId = f;
	}

	public PrintJob Template()
	{
		return template;
	}

	public void Template(PrintJob f)
	{
		template = f;
	}

	public int ActiveCount()
	{
		return activeCount;
	}

	public void ActiveCount(int f)
	{
		activeCount = f;
	}

	public PresentationSession(PrintMode f)
	{
		// Step order matters here. SessionId comes from the start time, and every folder path
		// builds on WorkFolder. Mode must be set before LoadTemplate, which indexes the default
		// services by it.
		StartTime(DateTime.Now);
		SessionId(StartTime().ToString(StringResources.Get(-108804679)));
		WorkFolder(AppHelper.SessionsRoot + StringResources.Get(-108804770) + SessionId() + StringResources.Get(-108804770));
		OutputFolder(WorkFolder() + DefaultFolderName + StringResources.Get(-108804770));
		InputFolder(OutputFolder() + RootMarker + StringResources.Get(-108804770));
		ProcessedFolder(OutputFolder() + RelativeMarker + StringResources.Get(-108804770));
		TemplateFolder(OutputFolder() + BatchTag + StringResources.Get(-108804770));
		BackupFolder(OutputFolder() + CleanMarker + StringResources.Get(-108804770));
		// The active folder is the template folder in Lote mode and the input folder otherwise.
		ActiveFolder((f == PrintMode.Lote) ? TemplateFolder() : InputFolder());
		LogFolder(OutputFolder() + StringResources.Get(-108804762));
		ReportFolder(WorkFolder() + StringResources.Get(-108804755));
		ReportFile(WorkFolder() + StringResources.Get(-108804744));
		Resources2(new System.Collections.Hashtable());
		Mode(f);
		Pages2(new System.Collections.Hashtable());
		CreateFolders();
		LoadTemplate();
	}

	static PresentationSession()
	{
		DefaultFolderName = StringResources.Get(-108804848);
		RootMarker = StringResources.Get(-108804828);
		RelativeMarker = StringResources.Get(-108804811);
		BatchTag = StringResources.Get(-108805647);
		CleanMarker = StringResources.Get(-108804412);
	}

	private void LoadTemplate()
	{
		Template((PrintJob)IXRIVEX.Auxiliar.Controllers.ServicesController.Controller.GetDefaultServices()[Mode()]);
	}

	private void CreateFolders()
	{
		// Subfolders are only created when the work folder is new. An existing work folder with
		// missing subfolders is left as it is.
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

	internal void ChangeTemplate(PrintJob f)
	{
		// Prefers the backup page that matches the current page under the new job, and falls back
		// to the job's default page. The page is then stored back under its number.
		PhotoPage bh2 = TemplateLookup.FindTemplateBackup(CurrentPage().GetDocument(), f);
		if (bh2 == null)
		{
			bh2 = f.GetBatchPortraitPage();
		}
		CurrentPage().SetServiceInfo(f);
		CurrentPage().SetDocument(bh2);
		Pages2()[CurrentPage().GetNumber()] = CurrentPage();
	}

	public void SelectPage(int f)
	{
		CurrentPage((ScanBatch)Pages2()[f]);
	}

	internal void AttachResource(App.Printing.ThumbnailItem f)
	{
		LayoutItem temp = RegisterResource(f.ThumbnailImage.Source.ToString(), 1);
		CurrentPage().AddPage(f, temp);
	}

	internal void LoadResources(PrintJob f)
	{
		// Rebuilds the table keyed by each page's file path. Add throws if two pages share a path.
		Resources2(new System.Collections.Hashtable());
		foreach (object value in Pages2().Values)
		{
			Resources2().Add(((ScanBatch)value).GetFilePath(), new LayoutItem(System.Linq.Enumerable.Last<string>(((ScanBatch)value).GetFilePath().Replace('\\', '/').Split(new char[1] { '/' })), ((ScanBatch)value).GetFilePath(), 1, f));
		}
	}

	public void ReloadCurrentPage()
	{
		if (CurrentPage() == null)
		{
			return;
		}
		RenumberPagesFrom(CurrentPage().GetNumber());
		// Clamp to the new count, because the renumbered page may have been the last one. Example:
		// three pages, current 3, which becomes two pages and selects 2. With no pages left, key 0
		// is looked up and the Hashtable returns null.
		int num = ((CurrentPage().GetNumber() <= Pages2().Count) ? CurrentPage().GetNumber() : Pages2().Count);
		CurrentPage((ScanBatch)Pages2()[num]);
	}

	public void RemovePage(ScanBatch f)
	{
		if (f != null)
		{
			// Renumber first so the clamp below sees the reduced count. After that the page's
			// saved file is deleted and ActiveCount goes down by one, balancing MarkPageModified.
			RenumberPagesFrom(f.GetNumber());
			int num = ((f.GetNumber() <= Pages2().Count) ? f.GetNumber() : Pages2().Count);
			CurrentPage((ScanBatch)Pages2()[num]);
			f.DeleteSavedFile();
			int num2 = ActiveCount();
			ActiveCount(num2 - 1);
		}
	}

	internal void RenumberPagesFrom(int f)
	{
		// Pages are keyed 1..Count with no gaps. Each later page moves down one key and takes its
		// new number, overwriting the page at key f, and the now-duplicate last key is dropped.
		// Example: pages 1-4, f = 2 gives 2←3, 3←4, key 4 removed, leaving 1-3.
		for (int i = f; i < Pages2().Count; i++)
		{
			Pages2()[i] = Pages2()[i + 1];
			((ScanBatch)Pages2()[i]).SetNumber(i);
		}
		Pages2().Remove(Pages2().Count);
	}

	public void WriteReport(PrintJob f)
	{
		string text = StringResources.Get(-108804405);
		// The report is header, paths, counts and then job info, each line ending with the same
		// separator. Lote mode lists page numbers in place of copy counts.
		string text2 = StringResources.Get(-108804400) + text + StringResources.Get(-108804384) + text + StringResources.Get(-108804355) + GetModeName() + text + StringResources.Get(-108804479) + Environment.OSVersion?.ToString() + text + StringResources.Get(-108804463) + StartTime().ToString() + text;
		string text3 = StringResources.Get(-108804447) + text;
		string text4 = StringResources.Get(-108804432) + text;
		int num = 1;
		switch (Mode())
		{
		case PrintMode.Instantanea:
			foreach (LayoutItem item in Resources2().Values)
			{
				text3 = text3 + num + StringResources.Get(-108804541) + item.GetPath() + text;
				text4 = text4 + num + StringResources.Get(-108804541) + item.GetCopies() + text;
				num++;
			}
			break;
		case PrintMode.Lote:
			foreach (ScanBatch batch in Pages2().Values)
			{
				text3 = text3 + num + StringResources.Get(-108804541) + batch.GetFilePath() + text;
				text4 = text4 + num + StringResources.Get(-108804541) + batch.GetPageNumber() + text;
				num++;
			}
			break;
		}
		string text5 = StringResources.Get(-108804533) + text;
		text5 = text5 + StringResources.Get(-108804517) + f.GetName() + text + StringResources.Get(-108804502) + f.GetDescription();
		string value = text2 + text3 + text4 + text5;
		using System.IO.FileStream fileStream = System.IO.File.Create(ReportFile());
		byte[] bytes = new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: true).GetBytes(value);
		fileStream.Write(bytes, 0, bytes.Length);
	}

	internal void DeleteWorkFolder()
	{
		try
		{
			if (new System.IO.DirectoryInfo(WorkFolder()).Exists)
			{
				// Deletes the whole session tree. Failures are logged, not thrown.
				System.IO.Directory.Delete(WorkFolder(), recursive: true);
			}
		}
		catch (System.Exception f)
		{
			AppHelper.LogError(StringResources.Get(-108804482) + SessionId(), this, f);
		}
	}

	private string GetModeName()
	{
		return Mode() switch
		{
			PrintMode.Instantanea => StringResources.Get(-108805756), 
			PrintMode.Lote => StringResources.Get(-108805647), 
			_ => string.Empty, 
		};
	}

	internal string ToRelativePath(string f)
	{
		// Paths that already hold the relative marker are returned as is, so a second call does
		// not change them.
		if (f.Contains(RelativeMarker))
		{
			return f;
		}
		return f.Replace(RootMarker, RelativeMarker);
	}

	internal string FindMatchingFile(string f)
	{
		f.Replace('\\', '/');
		// Paths outside the sessions folder, and paths already under the root marker, are returned
		// unchanged.
		if (!f.Contains(AppHelper.SessionsFolderName))
		{
			return f;
		}
		if (f.Contains(RootMarker))
		{
			return f;
		}
		string result = null;
		string[] array = f.Replace('\\', '/').Split(new char[1] { '/' });
		string path = f.Replace(System.Linq.Enumerable.Last<string>(array), string.Empty);
		path = path.Replace(RelativeMarker, RootMarker);
		System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(path);
		// Scans the folder part of f, with the relative marker read as the root marker, and returns
		// the first file whose name without extension occurs in f, or null if none matches.
		// Matching is by substring, so a short name can match a longer one.
		System.IO.FileInfo[] files = directoryInfo.GetFiles();
		foreach (System.IO.FileInfo fileInfo in files)
		{
			if (f.Contains(fileInfo.Name.Replace(fileInfo.Extension, string.Empty)))
			{
				result = fileInfo.FullName;
				break;
			}
		}
		return result;
	}

	internal string GetRootPath(string f)
	{
		return FindResource(f).GetPath().Replace(RelativeMarker, RootMarker);
	}

	internal string GetDisplayPath(string f)
	{
		string text = FindResource(f).GetPath();
		// Whichever marker the stored path holds is swapped for the clean marker. FindResource
		// returning null makes this throw.
		return text.Contains(RootMarker) ? text.Replace(RootMarker, CleanMarker) : text.Replace(RelativeMarker, CleanMarker);
	}

	public LayoutItem FindResource(string f)
	{
		// Matches on file name only, so two files with the same name in different folders resolve
		// to the first one found. In Lote mode only the current page's items are searched, which
		// requires a current page. Returns null when nothing matches.
		string fileName = System.IO.Path.GetFileName(f);
		switch (Mode())
		{
		case PrintMode.Instantanea:
			foreach (LayoutItem item in Resources2().Values)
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

	internal bool IsResourceUsed(string f)
	{
		// In Lote mode resources are never reported as in use. Otherwise the check is a substring
		// test of the file name against each stored path.
		if (Mode() == PrintMode.Lote)
		{
			return false;
		}
		foreach (object value in Resources2().Values)
		{
			if (((LayoutItem)value).GetPath().Contains(System.Linq.Enumerable.Last<string>(f.Replace('\\', '/').Split(new char[1] { '/' }))))
			{
				return true;
			}
		}
		return false;
	}

	internal void ClearResources()
	{
		try
		{
			// Each image is released before its files are deleted. Pages are only torn down in
			// Lote mode. Errors are logged and the table may be left partly cleared.
			foreach (LayoutItem value in Resources2().Values)
			{
				value.ReleaseImage();
				AppHelper.DeleteItemFiles(value);
			}
			if (Mode() == PrintMode.Lote)
			{
				DeletePages(GetPageKeys());
			}
			Resources2().Clear();
		}
		catch (System.Exception f)
		{
			AppHelper.LogError(StringResources.Get(-108804582), this, f);
		}
	}

	private System.Collections.Generic.List<int> GetPageKeys()
	{
		System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
		foreach (int key in Pages2().Keys)
		{
			list.Add(key);
		}
		return list;
	}

	private void DeletePages(System.Collections.Generic.List<int> f)
	{
		// Always removes whichever key comes first in the list. RemovePage has already shrunk the
		// table, so recursion stops once no pages remain. Recursion depth equals the number of
		// pages.
		if (f.Count > 0 && Pages2().Count > 0)
		{
			ScanBatch batch = (ScanBatch)Pages2()[f[0]];
			batch.DeletePageFiles();
			RemovePage(batch);
			if (Pages2().Count > 0)
			{
				Pages2().Remove(f[0]);
				f.Remove(f[0]);
				DeletePages(f);
			}
		}
	}

	public LayoutItem UpdateResource(string f, int g)
	{
		try
		{
			// Keyed by bare file name, and the file is copied into the input folder the first time
			// it is seen. A count of zero or less removes the entry and its files. Any failure is
			// logged and returns null.
			string text = System.Linq.Enumerable.Last<string>(f.Replace('\\', '/').Split(new char[1] { '/' }));
			string text2 = InputFolder() + text;
			if (g > 0)
			{
				if (!Resources2().ContainsKey(text))
				{
					AppHelper.CopyFile(f.Replace(StringResources.Get(-108804552), string.Empty), text2);
					Resources2().Add(text, new LayoutItem(text, text2, g, Template()));
				}
				else
				{
					((LayoutItem)Resources2()[text]).SetCopies(g);
				}
				return (LayoutItem)Resources2()[text];
			}
			AppHelper.DeleteItemFiles((LayoutItem)Resources2()[text]);
			Resources2().Remove(text);
			return null;
		}
		catch (System.Exception f2)
		{
			AppHelper.LogError(StringResources.Get(-108804149), this, f2);
			return null;
		}
	}

	internal void MarkPageModified()
	{
		// Counts towards ActiveCount, which RemovePage decrements again.
		CurrentPage().SetIsSaved(true);
		int num = ActiveCount();
		ActiveCount(num + 1);
	}

	internal void AddPage(PhotoPage f, PrintJob g)
	{
		// The new page takes the next key after the current count, keeping keys contiguous, and a
		// name from the running count, so that after a removal it does not take another page's
		// file. If Add throws, for example on a key that is already present, one retry is made
		// with the following number. The page is selected afterwards whichever attempt succeeded,
		// or neither.
		int num = Pages2().Count + 1;
		string name = StringResources.Get(-108802427) + pagesAdded++;
		try
		{
			Pages2().Add(num, new ScanBatch(f, num, name, g));
		}
		catch (System.Exception f2)
		{
			AppHelper.LogError(StringResources.Get(-108804118), this, f2);
			try
			{
				num++;
				Pages2().Add(num, new ScanBatch(f, num, name, g));
			}
			catch (System.Exception f3)
			{
				AppHelper.LogError(StringResources.Get(-108804223), this, f3);
			}
		}
		SelectPage(num);
	}

	public LayoutItem RegisterResource(string f, int g)
	{
		string fileName = System.IO.Path.GetFileName(f);
		// Unlike UpdateResource, this table is keyed by the full path after a prefix is stripped.
		// The same file therefore gets a different key here than there.
		f = f.Replace(StringResources.Get(-108804552), string.Empty);
		if (g > 0)
		{
			if (!Resources2().ContainsKey(f))
			{
				Resources2().Add(f, new LayoutItem(fileName, f, g, Template()));
			}
			else
			{
				((LayoutItem)Resources2()[f]).SetCopies(g);
			}
			return (LayoutItem)Resources2()[f];
		}
		AppHelper.DeleteItemFiles((LayoutItem)Resources2()[f]);
		Resources2().Remove(f);
		return null;
	}

	public ScanBatch NextPage()
	{
		// Stops at the last key and does not wrap. It requires CurrentPage to be set.
		int num = CurrentPage().GetNumber();
		if (num < Pages2().Count)
		{
			num++;
			CurrentPage((ScanBatch)Pages2()[num]);
		}
		return CurrentPage();
	}

	public ScanBatch PreviousPage()
	{
		int num = CurrentPage().GetNumber();
		// Stops at page 1 and does not wrap.
		if (num > 1)
		{
			num--;
			CurrentPage((ScanBatch)Pages2()[num]);
		}
		return CurrentPage();
	}

	internal string LocateFile(string f)
	{
		string fileName = System.IO.Path.GetFileName(f);
		string text = InputFolder() + fileName;
		if (!System.IO.File.Exists(text))
		{
			AppHelper.CopyFile(f.Replace(StringResources.Get(-108804552), string.Empty), text);
		}
		else
		{
			string path = ToRelativePath(text);
			if (System.IO.File.Exists(path))
			{
				return path;
			}
		}
		return text;
	}
}
public sealed class TitledImage
{
	private string key;

	private string image;

	private string title;

	private string description;

	public string Key()
	{
		return key;
	}

	public void Key(string f)
	{
		key = f;
	}

	public string IMG
	{
		get
		{
			return image;
		}
		set
		{
			image = value;
		}
	}

	public string TITULO
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
		}
	}

	public string Description()
	{
		return description;
	}

	public void Description(string f)
	{
		description = f;
	}

	public TitledImage(string f, string g, string r, string s)
	{
		Key(f);
		IMG = g;
		TITULO = r;
		Description(s);
	}
}
public sealed class ConnectionChecker
{
	public ConnectionChecker()
	{
	}

	public static bool IsOnline()
	{
		bool result = false;
		System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
		try
		{
			// Waits at most 3000 ms. Any exception, such as no network stack or an unresolvable
			// host, counts as offline.
			System.Net.NetworkInformation.PingReply pingReply = ping.Send(StringResources.Get(-108790277), 3000);
			result = pingReply.Status == System.Net.NetworkInformation.IPStatus.Success;
		}
		catch
		{
		}
		return result;
	}
}
public sealed class ImageAdjuster
{
	public float redScale;

	public float greenScale;

	public float blueScale;

	public float contrast;

	public float saturation;

	public float brightness;

	public float contrastOffset;

	private bool isGrayscale;

	private bool isSepia;

	public bool IsGrayscale()
	{
		return isGrayscale;
	}

	internal void IsGrayscale(bool f)
	{
		isGrayscale = f;
	}

	public bool IsSepia()
	{
		return isSepia;
	}

	internal void IsSepia(bool f)
	{
		isSepia = f;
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

	public void SetAdjustments(float red, float blue, float green, float newBrightness, float newContrast, float newSaturation, bool sepia, bool grayscale)
	{
		// The parameter order is red, blue, green, unlike the field order. A brightness of 1 is
		// stored as 0.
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

	internal static System.Drawing.Bitmap LoadBitmap(string f)
	{
		// The copy is taken and the file's image disposed, so the file is not left locked.
		using System.Drawing.Image image = System.Drawing.Image.FromFile(f);
		return new System.Drawing.Bitmap(image);
	}

	public System.Drawing.Bitmap ToGrayscale(string f)
	{
		System.Drawing.Bitmap bitmap = LoadBitmap(f);
		using System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
		using System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
		int width = bitmap.Width;
		int height = bitmap.Height;
		// Every output channel gets the same weighted sum of the inputs, so R = G = B. Example:
		// pure red 255 becomes about 84 on each channel.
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

	public System.Drawing.Bitmap ToSepia(string f)
	{
		System.Drawing.Bitmap bitmap = LoadBitmap(f);
		using System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
		using System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
		int width = bitmap.Width;
		int height = bitmap.Height;
		// Each output channel mixes all three inputs with different weights, giving a brown tint.
		// Bright inputs can exceed 1 and are clamped by GDI+.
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

	internal System.Drawing.Bitmap CopyBitmap(string f)
	{
		System.Drawing.Bitmap bitmap = LoadBitmap(f);
		using System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
		using System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
		int width = bitmap.Width;
		int height = bitmap.Height;
		// The identity matrix redraws the pixels unchanged. The result is a bitmap detached from
		// the source Image object.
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

	public System.Drawing.Bitmap ApplyAdjustments(string f)
	{
		NormalizeAdjustments();
		// Sepia takes precedence over greyscale when both are set. The adjustment matrix is then
		// drawn on top of whichever base was chosen.
		System.Drawing.Bitmap bitmap = (IsSepia() ? ToSepia(f) : ((!IsGrayscale()) ? LoadBitmap(f) : ToGrayscale(f)));
		using System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
		using System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
		int width = bitmap.Width;
		int height = bitmap.Height;
		// These are the luminance weights used to mix channels for saturation. When saturation is
		// 0 the matrix reduces to plain per-channel scaling times contrast, with no cross-channel
		// terms.
		float num = (1f - saturation) * 0.3086f;
		float num2 = (1f - saturation) * 0.6094f;
		float num3 = (1f - saturation) * 0.082f;
		float num4 = ((saturation != 0f) ? (redScale * contrast * (num + saturation)) : (redScale * contrast));
		float num5 = ((saturation != 0f) ? (greenScale * contrast * (num2 + saturation)) : (greenScale * contrast));
		float num6 = ((saturation != 0f) ? (blueScale * contrast * (num3 + saturation)) : (blueScale * contrast));
		float num7 = ((saturation != 0f) ? (contrast * num) : 0f);
		float num8 = ((saturation != 0f) ? (contrast * num2) : 0f);
		float num9 = ((saturation != 0f) ? (contrast * num3) : 0f);
		// A normalized brightness of exactly 1 is treated as no brightness change, matching
		// SetAdjustments.
		brightness = ((brightness == 1f) ? 0f : brightness);
		float num10 = CalculateBrightnessOffset();
		// GDI+ colour matrices act on row vectors. Rows 0-2 are the source R, G and B, and the
		// fifth row adds the brightness offset to every colour channel. Alpha passes through
		// unchanged.
		System.Drawing.Imaging.ColorMatrix newColorMatrix = new System.Drawing.Imaging.ColorMatrix(new float[5][]
		{
			new float[5] { num4, num7, num7, 0f, 0f },
			new float[5] { num8, num5, num8, 0f, 0f },
			new float[5] { num9, num9, num6, 0f, 0f },
			new float[5] { 0f, 0f, 0f, 1f, 0f },
			new float[5] { num10, num10, num10, 0f, 1f }
		});
		imageAttributes.SetColorMatrix(newColorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
		graphics.DrawImage(bitmap, new System.Drawing.Rectangle(0, 0, width, height), 0, 0, width, height, System.Drawing.GraphicsUnit.Pixel, imageAttributes);
		return bitmap;
	}

	internal System.Drawing.Bitmap ApplyBlurOrSharpen(System.Drawing.Bitmap f, float g)
	{
		// Positive strength sharpens and negative strength blurs, both in place on f. Zero returns
		// the bitmap untouched.
		if (g == 0f)
		{
			return f;
		}
		if (g > 0f)
		{
			new Accord.Imaging.Filters.GaussianSharpen(GetFilterSigma(g)).ApplyInPlace(f);
		}
		else
		{
			new Accord.Imaging.Filters.GaussianBlur(GetFilterSigma(g)).ApplyInPlace(f);
		}
		return f;
	}

	public void NormalizeAdjustments()
	{
		// Converts raw slider values into matrix factors and overwrites them in place. It is not
		// idempotent, so each ApplyAdjustments must be preceded by SetAdjustments with raw values,
		// or the scaling compounds. Example: brightness 20 becomes 1.2, and brightness -30 becomes
		// -0.3.
		if (brightness > 0f)
		{
			brightness = brightness / 100f + 1f;
		}
		if (brightness < 0f)
		{
			brightness /= 100f;
		}
		// A raw contrast of 0 means no change. Otherwise 50 becomes a factor of 1.5 and an offset
		// of (1 - 1.5) / 2 = -0.25, which recentres the range.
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
		// Negative saturation also maps onto 1 + s/100, so -40 becomes 0.6. At -100 the result
		// would be exactly 0, which ApplyAdjustments reads as "no saturation term", so it is
		// nudged to 0.099 instead.
		if (saturation < 0f)
		{
			saturation = saturation / 100f + 1f;
			if (saturation == 0f)
			{
				saturation = 99f / 1000f;
			}
		}
		// Channel scales follow the same rule: 0 stays 1, 10 becomes 1.1 and -20 becomes 0.8.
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

	private float CalculateBrightnessOffset()
	{
		float num = 0f;
		// The offset goes in the matrix translation row, in 0..1 units. Example with contrast 1:
		// brightness 1.2 gives 0.2 and brightness -0.3 gives -0.3. With contrast 1.5, offset -0.25
		// and brightness 1.2 sum to 0.95, so the result is -0.05.
		if (contrast == 1f)
		{
			num = brightness;
			num = ((num > 1f) ? (num - 1f) : num);
		}
		else if (contrast > 1f)
		{
			num = contrastOffset + brightness;
			num = ((num > 0f) ? (num - 1f) : num);
		}
		else
		{
			num = contrastOffset * 2f + brightness;
			num = ((num > 1f) ? (num - 1f) : num);
		}
		return num;
	}

	private double GetFilterSigma(float f)
	{
		// Maps strength to a Gaussian sigma as |g| × 0.055 - 0.5. Example: 100 gives 5.0 and 20
		// gives 0.6. Very small strengths give a sigma at or below zero.
		return Convert.ToDouble(System.Math.Abs(f) * 5.5f / 100f - 0.5f);
	}

	internal bool IsIdentity()
	{
		// Compares raw, unnormalized values where 0 means "unchanged", so it only holds before
		// NormalizeAdjustments has run.
		if (redScale == 0f && greenScale == 0f && blueScale == 0f && contrast == 0f && saturation == 0f)
		{
			return brightness == 0f;
		}
		return false;
	}

	internal string BuildDescription(string f)
	{
		return StringResources.Get(-108799013) + f + StringResources.Get(-108798996) + brightness + StringResources.Get(-108799098) + contrast + StringResources.Get(-108799083) + saturation + StringResources.Get(-108799071) + redScale + StringResources.Get(-108799053) + greenScale + StringResources.Get(-108799166) + blueScale + StringResources.Get(-108799148) + contrastOffset;
	}

	public bool UsesCustomMatrix()
	{
		// True only when neither sepia nor greyscale is set.
		return !IsSepia() && !IsGrayscale();
	}
}
internal sealed class TemplateLookup
{
	public TemplateLookup()
	{
	}

	public static void ResetContext()
	{
		LayoutStore.GetInstance().ImportSettingsToDatabase();
	}

	public static void SaveContext()
	{
		LayoutStore.GetInstance().SaveDefaultSizesToDatabase();
	}

	internal static System.Collections.Hashtable LoadDefaultTemplates(PrintMode f)
	{
		return new IXRIVEX.Auxiliar.Controllers.LocalBBDDConnection().SelectDefaultTemplates(f);
	}

	internal static PhotoPage FindTemplateBackup(PhotoPage f, PrintJob g)
	{
		// Null inputs return the page unchanged. The mode selects which table the job is searched
		// by, and each table uses its own key shape. Unknown modes give null.
		if (f == null || g == null)
		{
			return f;
		}
		switch (f.GetMode())
		{
		case PrintMode.Instantanea:
			return (PhotoPage)g.GetInstantTemplates()[f.GetCaption() + f.GetIsLandscape()];
		case PrintMode.Lote:
			return (PhotoPage)g.GetBatchTemplates()[g.GetName() + StringResources.Get(-108802337) + f.GetSubtitle() + f.GetIsLandscape()];
		default:
			return null;
		}
	}
}
internal sealed class FileLogger
{
	public static string LineBreak = StringResources.Get(-108804405);

	public static string LogTag = StringResources.Get(-108804182);

	public static string FallbackLogPath = AppHelper.LogRoot + StringResources.Get(-108804164);

	public FileLogger()
	{
	}

	private static bool EnsureFileExists(string f)
	{
		// Returns whether the file exists after the attempt. A failed create is written to the
		// console and the caller then skips writing.
		if (!System.IO.File.Exists(f))
		{
			try
			{
				System.IO.File.Open(f, System.IO.FileMode.OpenOrCreate).Close();
			}
			catch (System.Exception ex)
			{
				System.Console.Write(ex.GetBaseException());
			}
		}
		return System.IO.File.Exists(f);
	}

	public static void ShowMessage(string f)
	{
		System.Windows.MessageBox.Show(f);
	}

	public static void WriteLog(string f, string g, object r)
	{
		try
		{
			if (EnsureFileExists(f))
			{
				string text = string.Empty;
				if (r != null)
				{
					text = StringResources.Get(-108799485) + r.GetType();
				}
				string text2 = System.DateTime.Now.ToString() + text + StringResources.Get(-108804275) + g;
				// Appends by reading the whole file and rewriting it, so cost grows with file
				// size, and concurrent writers can drop each other's lines.
				string text3 = System.IO.File.ReadAllText(f);
				text3 = text3 + text2 + LineBreak;
				System.IO.File.WriteAllText(f, text3);
				System.Console.WriteLine(text2);
			}
		}
		catch (System.Exception ex)
		{
			// On failure the entry goes to a fallback error file named by the current date, under
			// the log root.
			WriteError(FallbackLogPath + System.DateTime.Now.ToString(StringResources.Get(-108804270)) + StringResources.Get(-108804254), g, ex);
		}
	}

	public static void WriteBanner(string f)
	{
		try
		{
			if (EnsureFileExists(f))
			{
				string value = StringResources.Get(-108804247) + LineBreak + StringResources.Get(-108804317) + System.DateTime.Now.ToString() + LineBreak + StringResources.Get(-108804247);
				string text = System.IO.File.ReadAllText(f);
				text = text + value + LineBreak;
				System.IO.File.WriteAllText(f, text);
				System.Console.WriteLine(value);
			}
		}
		catch (System.Exception ex)
		{
			WriteError(FallbackLogPath + System.DateTime.Now.ToString(StringResources.Get(-108804270)) + StringResources.Get(-108804254), StringResources.Get(-108804289), ex);
		}
	}

	public static void WriteFooter(string f)
	{
		try
		{
			if (EnsureFileExists(f))
			{
				string value = StringResources.Get(-108804247) + LineBreak + StringResources.Get(-108791604) + System.DateTime.Now.ToString() + LineBreak + StringResources.Get(-108804247);
				string text = System.IO.File.ReadAllText(f);
				text = text + value + LineBreak;
				System.IO.File.WriteAllText(f, text);
				System.Console.WriteLine(value);
			}
		}
		catch (System.Exception ex)
		{
			WriteError(FallbackLogPath + System.DateTime.Now.ToString(StringResources.Get(-108804270)) + StringResources.Get(-108804254), StringResources.Get(-108804289), ex);
		}
	}

	public static void WriteError(string f, string g, System.Exception r)
	{
		try
		{
			// OpenOrCreate makes sure the file exists before ReadAllText. Errors here go only to
			// the console, so logging itself never throws.
			System.IO.File.Open(f, System.IO.FileMode.OpenOrCreate).Close();
			string value = System.DateTime.Now.ToString() + StringResources.Get(-108791590) + g + LineBreak + r.ToString();
			string text = System.IO.File.ReadAllText(f);
			text = text + value + LineBreak;
			System.IO.File.WriteAllText(f, text);
			System.Console.WriteLine(value);
		}
		catch (System.Exception ex)
		{
			System.Console.WriteLine(ex.GetBaseException());
		}
	}
}
