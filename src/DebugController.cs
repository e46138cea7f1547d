/*
 * Debug actions for a test menu: show the active localization language, start a mediation ad test,
 * wipe all saved preferences, step to the next language, reload the first scene, or mark the
 * tutorial as done. The label field must be assigned, because Start and ChangeLanguage both write
 * to it.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class DebugController : MonoBehaviour
{
    [SerializeField] private UILabel currentLanguageLabel;
    
    private void Start()
    {
        currentLanguageLabel.text = LocalizationManager.CurrentLanguage;
    }

    public void OpenAdTest()
    {
        MobusiMediation.InitTest("YOUR_MEDIATION_APP_KEY");
    }

    public void ResetData()
    {
        PlayerPrefs.DeleteAll();
    }

    public void ChangeLanguage()
    {
        List<string> allLanguages = LocalizationManager.GetAllLanguages();
        int currentIndex = allLanguages.IndexOf(LocalizationManager.CurrentLanguage);
        // Wraps to the first language after the last one (with 3 languages, index 2 becomes 0). An
        // unknown current language gives IndexOf -1, which also becomes 0. An empty language list
        // would make this a modulo by zero.
        int newLanguageIndex = (currentIndex + 1) % allLanguages.Count;
        LocalizationManager.CurrentLanguage = allLanguages[newLanguageIndex];
        currentLanguageLabel.text = LocalizationManager.CurrentLanguage;
    }

    public void Reload()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }
    
    public void SkipTutorial()
    {
        // Saves the tutorial flags to disk before the pattern system and the GUI are told the
        // tutorial finished.
        GameData.SaveTutorial(false);
        GameData.SaveFirstPlay(false);
        GameData.SaveToDisk();
        PatternSystem.instance.TutorialDone();
        GUIController.instance.OnTutorialFinished();
    }
}
