/*
 * Captures the exercise's result images and writes them as PNG files. Awake picks the destination
 * once: a fixed GP images folder when a gp.lock file sits beside the data folder, otherwise a
 * per-exercise folder under the user's Pictures. SaveImageResults runs a coroutine that switches
 * the moves view to all directions, clones each view into its rendering canvas and hides the
 * listed elements. It then waits two frames and saves each render texture. In GP mode, each file
 * is also registered as a result parameter on the first module of the output handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using SolviraDevelopment.Communication;

public class SaveManager : MonoBehaviour
{
    [Header("General informations")]
    [SerializeField]
    private string _exerciceName = "LOS";
    [Header("Ellipses")]
    [SerializeField, Tooltip("The informations to render the ellipses.")]
    private ImageRenderInfo _ellipsesRenderInfo;
    [SerializeField]
    private ToggleLock _ellipsesToggleLock;
    [Header("Tabular")]
    [SerializeField, Tooltip("The informations to render the tabular.")]
    private ImageRenderInfo _tabularRenderInfo;
    [Header("Graph")]
    [SerializeField, Tooltip("The informations to render the graphs.")]
    private ImageRenderInfo _graphRenderInfo;
    [Header("Composite graphs")]
    [SerializeField, Tooltip("The informations to render the composite graphs.")]
    private ImageRenderInfo _compositeGraphRenderInfo;
    [Header("LOS Area")]
    [SerializeField, Tooltip("The informations to render the LOS area.")]
    private ImageRenderInfo _LOSAreaRenderInfo;
    [SerializeField, Tooltip("The circle buttons to activate all moves for rendering.")]
    private CircleButtons _circleButtons;
    [Header("Elements to hide")]
    [SerializeField]
    private List<GameObject> _elementsToHide = new List<GameObject>();


    /// <summary>
    /// The communication handler for output to GP.
    /// </summary>
    [Header("Communication Manager Handler - Output")]
    public CommunicationManagerHandler communicationManagerOutput;

    /// <summary>
    /// Set by the first instance to wake. A later SaveManager destroys only its own component, not
    /// its GameObject.
    /// </summary>
    public static SaveManager instance;

    private bool _usingGP;

    private string userSavesDirectory;

    private readonly string GP_Images_Path = "C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData/Images/";

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(this);

        // Checked only in Awake, so creating or deleting gp.lock afterwards does not change the
        // destination.
        _usingGP = File.Exists(Application.dataPath + "/../gp.lock");
        userSavesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "/Solvira/Images " + _exerciceName + "/";
    }

    private void Start()
    {
        CommunicationModule communicationModule = new CommunicationModule(_exerciceName.Replace("_", " "), null);
        // GP results are added to CommunicationModules[0], which is this module only if the
        // handler held none before, and only once Start has run.
        communicationManagerOutput.AddCommunicationModule(communicationModule);
    }

    public string GetImageNameForGP(string imagePrefix, string nameEnglish)
    {
        // With exercise "LOS", prefix "_A_" and name "Graph", this gives "LOS_A_Graph.png". The
        // English name is used whatever the current language.
        return _exerciceName + imagePrefix + nameEnglish + ".png";
    }

    public void SaveTextureAsPNGResults(Texture2D texture, string imagePrefix, string nameEnglish, string nameFrench, string dateString)
    {
        if (texture == null)
            throw new ArgumentNullException("texture", "texture was expected to be non-null.");

        // The path returned by the byte overload is discarded here.
        SaveTextureAsPNGResults(texture.EncodeToPNG(), imagePrefix, nameEnglish, nameFrench, dateString);
    }

    /// <summary>
    /// Returns the bare file name in GP mode but the full path otherwise. An empty byte array
    /// throws before anything is written.
    /// </summary>
    public string SaveTextureAsPNGResults(byte[] textureBytes, string imagePrefix, string nameEnglish, string nameFrench, string dateString)
    {
        if (textureBytes.Length == 0)
            throw new ArgumentException("textureByes was expected to be an array of bytes with at least one value.", "textureBytes");

        string resultName;

        if (_usingGP)
        {
            try
            {
                if (!Directory.Exists(GP_Images_Path))
                    Directory.CreateDirectory(GP_Images_Path);
            }
            catch (IOException ioe)
            {
                Debug.LogError(ioe.Message);
                throw ioe;
            }

            resultName = GetImageNameForGP(imagePrefix, nameEnglish);

            // Files go straight into the GP folder with no session subfolder, so saving again with
            // the same prefix and name replaces the earlier file.
            File.WriteAllBytes(GP_Images_Path + resultName, textureBytes);
            AddResultToHandler(communicationManagerOutput.CommunicationModules[0], nameFrench, nameEnglish, resultName, "", false);
            return resultName;
        }
        else
        {
            try
            {
                if (!Directory.Exists(userSavesDirectory))
                    Directory.CreateDirectory(userSavesDirectory);
            }
            catch (IOException ioe)
            {
                Debug.LogError($"Could not create \"{userSavesDirectory}\" for saving result image.");
                Debug.LogError(ioe.Message);
                throw ioe;
            }

            // The date string groups one session's images in one subfolder. It has minute
            // resolution, so two saves in the same minute share the folder and overwrite files
            // with the same name.
            string specificSessionDirectory = userSavesDirectory + dateString + "/";

            try
            {
                if (!Directory.Exists(specificSessionDirectory))
                    Directory.CreateDirectory(specificSessionDirectory);
            }
            catch (IOException ioe)
            {
                Debug.LogError($"Could not create specific session directory \"{specificSessionDirectory}\" for saving result image.");
                Debug.LogError(ioe.Message);
                throw ioe;
            }

            // Any current language other than "English" selects the French name.
            resultName = specificSessionDirectory + _exerciceName + imagePrefix + (LocalizationManager.CurrentLanguage == "English" ? nameEnglish : nameFrench) + ".png";

            File.WriteAllBytes(resultName, textureBytes);
            return resultName;
        }
    }

    private void AddResultToHandler(CommunicationModule communicationModule, string nameFR, string nameEN, string result, string suffix, bool visible)
    {
        // A new scene GameObject is created for each registered file to carry its name in a Text
        // component. Nothing here destroys it.
        Text text = new GameObject().AddComponent<Text>();
        text.text = result;

        CommunicationParameter communicationParameter = new CommunicationParameter(
            new DictionaryStringString(),
            CommunicationParameter.ParameterStatusType.Variable,
            CommunicationParameter.ParameterUIComponentType.Text,
            "none",
            null,
            "",
            "",
            new List<UnityEngine.Object>() {null, text, null, null, null, null, null},
            null,
            visible,
            Parameters.AParameter.Type.RESULTPARAMETER,
            "",
            suffix,
            false,
            100);
        communicationParameter.Name["French"] = nameFR;
        communicationParameter.Name["English"] = nameEN;
        // Stored under the parameter's Id, so an entry with that Id already present is replaced.
        communicationModule.Parameters[communicationParameter.Id] = communicationParameter;
        Debug.Log(communicationModule.Parameters[communicationParameter.Id]);
    }

    /// <summary>
    /// Update the given canvas to render the specified object.
    /// </summary>
    /// <param name="objectToRender">The object we want to render.</param>
    /// <param name="renderingCanvas">The canvas doing the render.</param>
    private void PrepareCanvasRendering(GameObject objectToRender, Canvas renderingCanvas)
    {
        // Destroy is deferred to the end of the frame, so the loop over the children is not
        // disturbed, and the old clones still exist when the new one is added.
        foreach (Transform childTransform in renderingCanvas.transform) // first destroy all old stuffs
        {
            Destroy(childTransform.gameObject);
        }

        // Passing false keeps the clone's local position, rotation and scale relative to the
        // canvas instead of its world placement.
        var cloned = Instantiate(objectToRender, renderingCanvas.transform, false); // clone the object to render as a child
        cloned.SetActive(true); // ensure it's active
    }

    private IEnumerator SaveImageResults_Coroutine(Action onSaveEnd)
    {
        // save needed info about the current moves UI state
        int previousDirection = _circleButtons.direction;
        bool needRestore = false;

        if (_circleButtons.direction != 8) // if not showing all moves, need to edit it to show all
        {
            needRestore = true;
            _circleButtons.ToggleAllDirection(true, true);
        }

        // enables the ellipses renderinginfo only if the toggle alpha values is off
        var imageRenderingInfos = new List<ImageRenderInfo>();

        // While the ellipses lock is toggled on, no ellipses image is prepared or saved.
        if (!_ellipsesToggleLock.Toggled)
        {
            imageRenderingInfos.Add(_ellipsesRenderInfo);
        }

        imageRenderingInfos.Add(_tabularRenderInfo);
        imageRenderingInfos.Add(_graphRenderInfo);
        imageRenderingInfos.Add(_compositeGraphRenderInfo);
        imageRenderingInfos.Add(_LOSAreaRenderInfo);

        // Infos lacking a container or an object to clone are not prepared here, but they stay in
        // the list the save loop reads.
        foreach (var imageRenderingInfo in imageRenderingInfos.Where(el => el.Container != null && el.ObjectToClone != null)) // ignore the invalid images infos
        {
            PrepareCanvasRendering(imageRenderingInfo.ObjectToClone, imageRenderingInfo.Container);
        }

        List<GameObject> goToReactivate = new List<GameObject>();

        foreach (var goToDisable in _elementsToHide)
        {
            // Only elements that were active are recorded, so ones already hidden stay hidden
            // after the save.
            if (goToDisable.activeSelf)
            {
                goToReactivate.Add(goToDisable);
                goToDisable.SetActive(false); // disable gameobject for future render
            }
        }

        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame(); // wait until all Image render textures have been updated

        string dateString = DateTime.Now.ToString("yyyy-MM-dd-HH-mm");
        string renderTextureIntroString = "_" + dateString + "_";

        // A failing save still puts the hidden objects and the moves view back.
        try
        {
            foreach (var imageRenderingInfo in imageRenderingInfos)
            {
                // Each extracted texture is destroyed right after it is encoded, so one capture's
                // copies do not pile up.
                Texture2D extractedTexture2D = TextureUtilities.ExtractTexture2DFromRenderTexture(imageRenderingInfo.RenderTexture);

                if (imageRenderingInfo.WhiteBackground)
                    extractedTexture2D.ApplyPixelOperation(PixelOperation.WhitenTransparency);

                SaveTextureAsPNGResults(extractedTexture2D, renderTextureIntroString, imageRenderingInfo.EnglishName, imageRenderingInfo.FrenchName, dateString);
                Destroy(extractedTexture2D);
            }

            Debug.Log("Results images saved in \"" + (_usingGP ? GP_Images_Path : userSavesDirectory) + "\"");
        }
        finally
        {
            foreach (var wasActive in goToReactivate) // reeanble wasActive objects
            {
                wasActive.SetActive(true);
            }

            // needed if change
            if (needRestore)
            {
                _circleButtons.SetSelectedDirection(previousDirection);
            }
        }

        // Reached only when every save succeeded. An exception ends the coroutine after the
        // finally block, and the callback is then never invoked.
        onSaveEnd.Invoke();
    }

    public void SaveImageResults(Action onSaveEnd)
    {
        // Returns at once. onSaveEnd runs at least two frames later, on this component's
        // coroutine.
        StartCoroutine(SaveImageResults_Coroutine(onSaveEnd));
    }
}
