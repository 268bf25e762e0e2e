/// <summary>
/// Members number from zero in order; add new languages last.
/// </summary>
public enum Language {    
    Espanyol, Catalan, Euskara, English, Deutsch, Polski, Nederlands, Italiano, Frances
}
