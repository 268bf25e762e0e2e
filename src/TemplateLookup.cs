using System;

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

	internal static System.Collections.Hashtable LoadDefaultTemplates(PrintMode mode)
	{
		return new IXRIVEX.Auxiliar.Controllers.LocalBBDDConnection().SelectDefaultTemplates(mode);
	}

	internal static PhotoPage FindTemplateBackup(PhotoPage page, PrintJob job)
	{
		// Null inputs return the page unchanged. The mode selects which table the job is searched
		// by, and each table uses its own key shape. Unknown modes give null.
		if (page == null || job == null)
		{
			return page;
		}
		switch (page.GetMode())
		{
		case PrintMode.Instantanea:
			return (PhotoPage)job.GetInstantTemplates()[page.GetCaption() + page.GetIsLandscape()];
		case PrintMode.Lote:
			return (PhotoPage)job.GetBatchTemplates()[job.GetName() + StringResources.Get(-108802337) + page.GetSubtitle() + page.GetIsLandscape()];
		default:
			return null;
		}
	}
}
