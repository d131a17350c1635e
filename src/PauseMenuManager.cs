/*
 * Shows and hides the pause menu object. Continue hides it and asks the GameManager to unpause, so
 * Init must run first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenuManager : MonoBehaviour
{
    private GameManager _manager;
    private bool _open;
    
    public void Init(GameManager manager)
    {
        _manager = manager;
    }

    private void Update() {
        // Escape closes the menu only while it is open.
        if(Input.GetKeyUp(KeyCode.Escape) && _open) {
            Continue();
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);
        _open = true;
    }

    public void Continue() {
        gameObject.SetActive(false);
        _open = false;
        _manager.Unpause();
    }

    public void ToMenu() {
        // Loads the scene named ClearScene.
        SceneManager.LoadScene("ClearScene");
    }

    public void Exit() {
        Application.Quit();
    }
    
}
