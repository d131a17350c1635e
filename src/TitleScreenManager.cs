/*
 * Drives the title scene. On start, K falls into place, the music fades in and the button for the
 * active language is disabled. Button handlers switch language, swap the main and settings panels,
 * and open or close credits. They also quit, or start the game by fading everything out before
 * loading the Flat scene.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleScreenManager : MonoBehaviour
{
    public float EndY = 2;
    public DraggableObject K;
    public Image FadeImg;
    public GameObject Buttons;
    public Button EnButton;
    public Button CzButton;
    public GameObject Credits;
    public AudioSource ClickSound;
    public AudioSource Music;
    
    public GameObject SettingsButtons;
    
    private void Awake()
    {
        // Stops the device screen from dimming while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void Start()
    {
        // Resets time scale, because DOTween tweens run on scaled time by default and would freeze
        // at 0.
        Time.timeScale = 1;
        K.PlayAnimation(AnimatorTrigger.FallTrigger);
        // K moves from its scene position down to EndY (default 2) over 2 seconds, slowing toward
        // the end.
        K.transform.DOMoveY(EndY, 2).SetEase(Ease.OutSine);

        LocalizationManager.InitializeIfNeeded();
        // The button of the active language is made non-interactive, so only the other language
        // can be chosen. Any code other than "en" is treated as the Czech one.
        if (LocalizationManager.CurrentLanguageCode == "en")
        {
            EnButton.interactable = false;
            CzButton.interactable = true;
        }
        else
        {
            EnButton.interactable = true;
            CzButton.interactable = false;
        }

        // From() makes this a fade-in: volume starts at 0 and rises to the clip's configured
        // volume over 3 seconds.
        Music.DOFade(0, 3).SetEase(Ease.InOutQuart).From();
    }

    public void StartGame()
    {
        ClickSound.Play();
        FadeImg.gameObject.SetActive(true);
        Buttons.SetActive(false);
        // Screen fade and K's rise both take 2 seconds. The music fade takes 2.3 seconds, so the
        // scene loads before the music reaches silence.
        FadeImg.DOFade(1, 2);
        Music.DOFade(0, 2.3f);
        K.transform.DOMoveY(5, 2).OnComplete(() =>
        {
            SceneManager.LoadScene("Flat");
        });
    }

    public void SetLang(string langcode)
    {
        LocalizationManager.InitializeIfNeeded();
        string langGuess = LocalizationManager.GetLanguageFromCode(langcode);
        // Nothing changes, buttons included, when the code maps to a language the localization
        // source lacks.
        if (LocalizationManager.HasLanguage(langGuess))
        {
            LocalizationManager.CurrentLanguage = langGuess;
            if (langcode == "en")
            {
                EnButton.interactable = false;
                CzButton.interactable = true;
            }
            else
            {
                EnButton.interactable = true;
                CzButton.interactable = false;
            }
        }
    }

    public void ShowSettings()
    {
        // The settings and main panels are swapped in both directions so that only one is visible
        // at a time.
        SettingsButtons.gameObject.SetActive(true);
        Buttons.gameObject.SetActive(false);
    }

    public void HideSettings()
    {
        SettingsButtons.gameObject.SetActive(false);
        Buttons.gameObject.SetActive(true);
    }

    public void QuitGame()
    {
        ClickSound.Play();
        Application.Quit();
    }

    public void OpenCredits()
    {
        ClickSound.Play();
        Credits.SetActive(true);
    }

    public void CloseCredits()
    {
        ClickSound.Play();
        Credits.SetActive(false);
    }
}
