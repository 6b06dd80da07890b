/*
 * Handles global input. The first mouse press hides the splash screen and enables interaction, R
 * or all three mouse buttons reload the current scene, and Escape shows a confirmation window that
 * HideConfirmationWindow closes again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GuiManager : MonoBehaviour
{
    public CanvasGroup confirmationWindow;

    private bool splashScreenActive;
    private InteractionManager interactionManager;

    private void Awake()
    {
        // Hidden in Awake, ahead of every Start, so the window begins invisible and does not block
        // raycasts.
        HideConfirmationWindow();
    }

    private void Start()
    {
        splashScreenActive = true;
        interactionManager = InteractionManager.FindInteractionManager();
    }

    private void Update()
    {
        if (splashScreenActive)
        {
            if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2)) {
                GameObject splash = GameObject.FindGameObjectWithTag("SplashScreen");
                splash.SetActive(false);
                splashScreenActive = false;
                interactionManager.InteractionAllowed = true;
            }
        }

        // Checked after the splash branch, so pressing all three buttons on the splash screen both
        // dismisses it and reloads the scene in the same frame.
        if (Input.GetKeyDown(KeyCode.R) || (Input.GetMouseButton(0) && Input.GetMouseButton(1) && Input.GetMouseButton(2)))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            confirmationWindow.alpha = 1f;
            confirmationWindow.interactable = true;
            confirmationWindow.blocksRaycasts = true;
        }
    }

    public void QuitGame() {
        SceneManager.LoadScene("CallToAction", LoadSceneMode.Single);
    }

    public void HideConfirmationWindow() {
        confirmationWindow.alpha = 0f;
        confirmationWindow.interactable = false;
        confirmationWindow.blocksRaycasts = false;
    }
}
