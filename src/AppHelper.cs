using System;
using System.Globalization;
using System.IO;

/// <summary>
/// Application-wide helpers: the current session and order, the log (through FileLogger), the
/// application folders, enum text round trips, the shared tile brushes and the end of the
/// application. Its static fields are plain values, because FileLogger, LayoutStore,
/// LocalBBDDUtils and LocalBBDDConnection read them from their own static initialisers.
/// </summary>
public static class AppHelper
{
    private static readonly object logLock = new object();

    private static PresentationSession currentOrder;

    /// <summary>Name of the application folder, with its trailing separator.</summary>
    public static string AppFolderName = "IXRIVEX" + Path.DirectorySeparatorChar;

    /// <summary>Application folder, with its trailing separator; the downloaded installer goes here.</summary>
    public static string AppFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppFolderName);

    /// <summary>Folder of the XML stores (services, templates, sizes, settings), with its trailing separator.</summary>
    public static string ConfigFolder = AppFolder + "Config" + Path.DirectorySeparatorChar;

    /// <summary>Log folder, with its trailing separator.</summary>
    public static string LogRoot = AppFolder + "Logs" + Path.DirectorySeparatorChar;

    /// <summary>Every session folder path contains this name.</summary>
    public static string SessionsFolderName = "Sessions";

    /// <summary>Root of the session folders, without a trailing separator.</summary>
    public static string SessionsRoot = AppFolder + SessionsFolderName;

    /// <summary>Full path of the local database file.</summary>
    public static string DatabasePath = AppFolder + "LocalBBDDs" + Path.DirectorySeparatorChar + "local_DB.mdf";

    /// <summary>
    /// Page paths of the two support links, joined to WebBaseUrl. They are empty, so both links
    /// open the site's root.
    /// </summary>
    public static string PrimaryLinkPath = string.Empty;

    public static string SecondaryLinkPath = string.Empty;

    /// <summary>Margin setting, 15 by default (SettingsPanel).</summary>
    public static int Margin { get; set; } = 15;

    /// <summary>Padding setting, 15 by default (SettingsPanel).</summary>
    public static int Padding { get; set; } = 15;

    /// <summary>The session being laid out and printed; null between sessions.</summary>
    public static PresentationSession Session { get; set; }

    /// <summary>
    /// The order being dispatched. PrintDispatcher clears it after a fully successful dispatch;
    /// read while unset it is the current session.
    /// </summary>
    public static PresentationSession CurrentOrder
    {
        get { return currentOrder ?? Session; }
        set { currentOrder = value; }
    }

    /// <summary>An order's name is its session id, a timestamp unique to the session.</summary>
    public static string GetName(this PresentationSession order)
    {
        return order.SessionId();
    }

    public static string WebBaseUrl
    {
        get { return App.Printing.MainWindow.DefaultLabel; }
    }

    public static string LogFile
    {
        get { return LogRoot + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log"; }
    }

    public static string ErrorFile
    {
        get { return FileLogger.FallbackLogPath + DateTime.Now.ToString(StringResources.Get(-108804270)) + StringResources.Get(-108804254); }
    }

    #region Log
    /// <summary>
    /// The first call at start-up: it makes the log folder that every later log line is written in.
    /// </summary>
    public static void StartLog()
    {
        lock (logLock)
        {
            Directory.CreateDirectory(LogRoot);
            FileLogger.WriteBanner(LogFile);
        }
    }

    public static void LogInfo(string message, object sender)
    {
        lock (logLock)
        {
            FileLogger.WriteLog(LogFile, message, sender);
        }
    }

    public static void LogError(string message, object sender, Exception exception)
    {
        LogError(sender != null ? sender.GetType() : null, message, exception);
    }

    public static void LogError(object sender, string message, Exception exception)
    {
        LogError(message, sender, exception);
    }

    public static void LogError(Type type, string message, Exception exception)
    {
        lock (logLock)
        {
            FileLogger.WriteError(ErrorFile, (type != null ? type.FullName + ": " : string.Empty) + message, exception);
        }
    }
    #endregion

    #region Application
    /// <summary>Creates the application folders that the stores, logs and sessions write into.</summary>
    public static void EnsureFolders()
    {
        Directory.CreateDirectory(AppFolder);
        Directory.CreateDirectory(ConfigFolder);
        Directory.CreateDirectory(LogRoot);
        Directory.CreateDirectory(SessionsRoot);
    }

    public static void EndSession()
    {
        LogInfo("End of session", Session);
        Session = null;
    }

    public static void ExitApplication()
    {
        lock (logLock)
        {
            FileLogger.WriteFooter(LogFile);
        }
        Environment.Exit(0);
    }
    #endregion

    #region Enum text
    public static string StringType(PrintMode mode)
    {
        return mode.ToString();
    }

    public static PrintMode ParsePrintMode(string text)
    {
        return Enum.TryParse(text, true, out PrintMode mode) && Enum.IsDefined(typeof(PrintMode), mode) ? mode : PrintMode.Instantanea;
    }

    public static string StringType(MeasureUnit unit)
    {
        return unit.ToString();
    }

    public static MeasureUnit ParseMeasureUnit(string text)
    {
        return Enum.TryParse(text, true, out MeasureUnit unit) && Enum.IsDefined(typeof(MeasureUnit), unit) ? unit : MeasureUnit.fp;
    }

    public static string StringType(Language language)
    {
        return language.ToString();
    }

    public static Language ParseLanguage(string text)
    {
        return Enum.TryParse(text, true, out Language language) && Enum.IsDefined(typeof(Language), language) ? language : Language.Espanyol;
    }

    /// <summary>Dates as the ticket server sends them: current culture first, then invariant.</summary>
    public static DateTime ParseDbDate(string text)
    {
        return DateTime.TryParse(text, out DateTime date) ? date : DateTime.Parse(text, CultureInfo.InvariantCulture);
    }
    #endregion

    #region Machine
    /// <summary>Identity of this machine sent with every licence request; the same on every call.</summary>
    public static string GetMachineId()
    {
        return Environment.MachineName;
    }

    /// <summary>A fresh licence check token.</summary>
    public static string NewLicenceToken()
    {
        return Guid.NewGuid().ToString("N");
    }

    public static string GetEquipmentName()
    {
        return Environment.MachineName + " " + Environment.OSVersion;
    }
    #endregion

    #region Files
    public static void CopyFile(string source, string destination)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(destination));
        File.Copy(source, destination, true);
    }

    /// <summary>
    /// Deletes a session item's copies: its input and processed files and their clean variants. Only
    /// paths inside the sessions folder are touched, never the user's original.
    /// </summary>
    public static void DeleteItemFiles(LayoutItem item)
    {
        if (item == null || Session == null)
        {
            return;
        }
        // The item's path lies in the input or the processed folder; the other copies are named
        // from its input form.
        string input = item.GetPath().Replace(PresentationSession.RelativeMarker, PresentationSession.RootMarker);
        string[] paths = new string[]
        {
            input,
            Session.ToRelativePath(input),
            input.Replace(PresentationSession.RootMarker, PresentationSession.CleanMarker)
        };
        foreach (string file in paths)
        {
            if (file.Contains(SessionsFolderName))
            {
                ImageExporter.DeleteIfExist(file);
            }
        }
    }
    #endregion

    #region Brushes
    // Properties, not fields: a WPF-typed field would tie this class's loading to WPF. Brushes.*
    // are frozen, so background threads can hand them to the dispatcher.
    public static System.Windows.Media.Brush SelectedBrush
    {
        get { return System.Windows.Media.Brushes.DodgerBlue; }
    }

    public static System.Windows.Media.Brush DefaultBrush
    {
        get { return System.Windows.Media.Brushes.LightGray; }
    }

    public static System.Windows.Media.Brush ProgressBrush
    {
        get { return System.Windows.Media.Brushes.ForestGreen; }
    }

    public static System.Windows.Media.Brush ErrorBrush
    {
        get { return System.Windows.Media.Brushes.Firebrick; }
    }
    #endregion
}
