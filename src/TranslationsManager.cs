using I2.Loc;

public class TranslationsManager
{
    private static readonly TranslationsManager instance = new TranslationsManager();
    public static TranslationsManager Instance { get { return instance; } }

    /// <summary>The term ("FOLDER/TERM") in the current language.</summary>
    public string GetTranslationWithFullId(string fullId)
    {
        return LocalizationManager.GetTranslation(fullId);
    }
}
