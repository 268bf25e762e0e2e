/*
 * Holds the window used for resource lookups and the one language dictionary merged into the
 * application's resources. Initialize must run before Translate returns text, and until then every
 * lookup yields an empty string. Calling Initialize again swaps the old dictionary for the new
 * one, so lookups follow the latest language.
 */
using System;
using System.Windows;
using App.Printing;

internal sealed class LocalizationManager
{
    public Window MainWindow;
    public MainWindow ActiveView;
    private ResourceDictionary currentDictionary;
    public Language CurrentLanguage;

    public LocalizationManager()
    {
    }

    private static readonly LocalizationManager instance = new LocalizationManager();

    public static LocalizationManager GetInstance()
    {
        return instance;
    }

    public void SetActiveView(MainWindow view)
    {
        ActiveView = view;
    }

    public string Translate(string key)
    {
        // FindResource searches the window's resources and then the application's, where the
        // merged language dictionary lives; a key it cannot find raises an exception rather than
        // returning empty.
        if (MainWindow != null)
            return MainWindow.FindResource(key).ToString();
        return string.Empty;
    }

    public void Initialize(Window window, Language language)
    {
        MainWindow = window;
        ResourceDictionary dictionary = new ResourceDictionary();
        CurrentLanguage = language;
        // A language without a case leaves Source unset, so an empty dictionary is merged.
        switch (language)
        {
            case Language.Espanyol:
                dictionary.Source = new Uri(StringResources.Get(-108790380), UriKind.Relative);
                break;
            case Language.Catalan:
                dictionary.Source = new Uri(StringResources.Get(-108790357), UriKind.Relative);
                break;
            case Language.Euskara:
                dictionary.Source = new Uri(StringResources.Get(-108790450), UriKind.Relative);
                break;
            case Language.English:
                dictionary.Source = new Uri(StringResources.Get(-108790427), UriKind.Relative);
                break;
            case Language.Deutsch:
                dictionary.Source = new Uri(StringResources.Get(-108790408), UriKind.Relative);
                break;
            case Language.Polski:
                dictionary.Source = new Uri(StringResources.Get(-108790497), UriKind.Relative);
                break;
            case Language.Nederlands:
                dictionary.Source = new Uri(StringResources.Get(-108790478), UriKind.Relative);
                break;
            case Language.Italiano:
                dictionary.Source = new Uri(StringResources.Get(-108790071), UriKind.Relative);
                break;
            case Language.Frances:
                dictionary.Source = new Uri(StringResources.Get(-108790036), UriKind.Relative);
                break;
        }

        // Removing the previous dictionary keeps only one language merged; otherwise older entries
        // could still answer lookups for keys the new language lacks.
        if (currentDictionary != null)
            Application.Current.Resources.MergedDictionaries.Remove(currentDictionary);

        currentDictionary = dictionary;
        Application.Current.Resources.MergedDictionaries.Add(dictionary);
    }
}
