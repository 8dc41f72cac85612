/*
 * Holds back quitting until image results are saved. Escape, Quit() and the application's
 * wantsToQuit event all go through WantsToQuit, which starts the save once and refuses the quit
 * until the save callback sets _canExit. Update then calls Application.Quit, and the repeated quit
 * event is allowed because _canExit is now true.
 */
using System.IO;

using UnityEngine;

using SolviraDevelopment.PlatformPackage.StaticVR;
using SolviraDevelopment.PlatformPackage.StaticVR.Clients;
using SolviraDevelopment.PlatformPackage.StaticVR.Communication;


public class LOSQuitManager : MonoBehaviour
{
    [SerializeField]
    private int _menuSceneIndex;
    [SerializeField]
    private SaveManager _saveManager;
    [SerializeField]
    private CommunicationManagerHandler _communicationManagerHandler;
    private bool _isGPLockFound;
    private bool _exitAsked;
    private bool _canExit;

    private void Start()
    {
        string gamePath = Application.dataPath; // ends with "_Data"
        string gpLockPath = gamePath + "/../gp.lock";
        // Checked only once, at start, for a file one folder above the data folder.
        _isGPLockFound = File.Exists(gpLockPath);

        Application.wantsToQuit += WantsToQuit;
    }

    private void Update()
    {
        if (_exitAsked)
        {
            if (_canExit)
            {
                if (_isGPLockFound)
                {
                    Application.Quit();
                }

                else {
                    Application.Quit();
                }
            }
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            WantsToQuit();
        }
    }

    public void Quit()
    {
        WantsToQuit();
    }

    private bool WantsToQuit()
    {
        if (_exitAsked)
        {
            return _canExit;
        }
        _exitAsked = true;
        _canExit = false;

        _saveManager.SaveImageResults(() =>
        {
            _communicationManagerHandler.RefreshOutputFile();
            _canExit = true;
        });

        // Returning false from a wantsToQuit handler cancels this quit attempt.
        return false;
    }
}
