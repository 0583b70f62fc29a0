/*
 * Walks the player through a fixed chain of tutorial panels. Each GotIt handler starts a coroutine
 * that hides the current panel, shows the next, waits until the end of the frame and brings it
 * forward in NGUI's draw order. The chain runs mainMenuStep1, mainMenuStep2, ingameStep1,
 * ingameStep2; ingameStep3 starts separately through StartInGameStep3. The ingameStep1 and
 * ingameStep3 panels pause the game, and the GotIt handlers for ingameStep2 and ingameStep3 resume
 * it.
 */
using UnityEngine;

using System.Collections;

public class TutorialController : MonoBehaviour {

    public GameObject background;

    public GameObject mainMenuStep1;
    public GameObject mainMenuStep2;
    public GameObject mainMenuStep3;

    public GameObject ingameStep1;
    public GameObject ingameStep2;
    public GameObject ingameStep3;

    public void StartTutorial()
    {
        // On the first run the key is created as 1. Only InGameStep3GotIt writes 0, so the
        // tutorial starts again on every StartTutorial call until its last step is confirmed.
        if (!PlayerPrefs.HasKey("ShowTutorial"))
            PlayerPrefs.SetInt("ShowTutorial", 1);

        if(PlayerPrefs.GetInt("ShowTutorial") == 1)
            StartCoroutine(ShowTutorialCR());
    }

    IEnumerator ShowTutorialCR()
    {
        background.SetActive(true);
        mainMenuStep1.SetActive(true);
        yield return new WaitForEndOfFrame();
        NGUITools.BringForward(mainMenuStep1);
    }

    public void MainMenuStep1GotIt()
    {
        StartCoroutine(Step2CR());
    }

    IEnumerator Step2CR()
    {
        mainMenuStep1.SetActive(false);
        mainMenuStep2.SetActive(true);
        yield return new WaitForEndOfFrame();
        NGUITools.BringForward(mainMenuStep2);
    }

    public void MainMenuStep2GotIt()
    {
        StartCoroutine(Step3CR());
    }

    IEnumerator Step3CR()
    {
        mainMenuStep2.SetActive(false);
        ingameStep1.SetActive(true);
        yield return new WaitForEndOfFrame();
        NGUITools.BringForward(ingameStep1);
        // Pausing after the yield still works, because WaitForEndOfFrame does not depend on
        // timeScale.
        PauseGame();
    }

    public void InGameStep1GotIt()
    {
        StartCoroutine(InGameStep2CR());
    }

    IEnumerator InGameStep2CR()
    {
        ingameStep1.SetActive(false);
        ingameStep2.SetActive(true);
        yield return new WaitForEndOfFrame();
        NGUITools.BringForward(ingameStep2);
    }

    public void InGameStep2GotIt()
    {
        ingameStep2.SetActive(false);
        UnPauseGame();
        background.SetActive(false);
    }

    public void StartInGameStep3()
    {
        StartCoroutine(InGameStep3CR());
    }

    IEnumerator InGameStep3CR()
    {
        background.SetActive(true);
        ingameStep2.SetActive(false);
        ingameStep3.SetActive(true);
        yield return new WaitForEndOfFrame();
        NGUITools.BringForward(ingameStep3);
        PauseGame();
    }

    public void InGameStep3GotIt()
    {
        ingameStep3.SetActive(false);
        background.SetActive(false);
        UnPauseGame();
        PlayerPrefs.SetInt("ShowTutorial", 0);
    }

    void PauseGame()
    {
        // A timeScale of 0 zeroes Time.deltaTime and stops FixedUpdate, which freezes gameplay
        // while the panel waits for input.
        Time.timeScale = 0;
    }

    void UnPauseGame()
    {
        print("UnPauseGame");
        Time.timeScale = 1;		
    }
}
