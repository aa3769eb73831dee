using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts the game and switches between the menu and the game screen. The engine wakes it right
/// after PlayerController, before the other scripts.
/// </summary>
public class ScreenController : MonoBehaviour
{
    public static ScreenController Instance;
    /// <summary>
    /// The main camera's view in world units.
    /// </summary>
    public static float cameraWidth, cameraHeight;
    public static readonly Vector2 CANVAS_REFERENCE_RESOLUTION = new Vector2(1080, 1920);
    public static ButtonMelodyPlayer MenuPlayer;

    public ButtonMelodyPlayer menuPlayer;
    public TopCanvasController topCanvasController;
    public MenuController menuController;
    public GameController gameController;
    public BackgroundController backgroundController;

    void Awake()
    {
        Instance = this;
        MenuPlayer = menuPlayer;
        cameraHeight = Camera.main.orthographicSize * 2;
        cameraWidth = cameraHeight * Camera.main.aspect;

        GameController.audioClips = new List<AudioClip>();
        foreach (Song song in PlayerController.songData.songsList)
        {
            GameController.audioClips.Add(Resources.Load<AudioClip>("Audio/Song" + song.ID));
        }

        backgroundController.bringToLoadingLayer();
    }

    void Start()
    {
        MenuPlayer.setMenuSong(PlayerController.songData.songsList[0]);
        backgroundController.bringToDefaultLayer();
        showMenuScreen();
    }

    /// <summary>
    /// A world point in canvas units: the canvas spans the reference resolution over the camera's
    /// view, centred on it.
    /// </summary>
    public static Vector2 WorldPointToCanvasPoint(Vector3 worldPoint)
    {
        Vector3 centre = Camera.main.transform.position;
        return new Vector2((worldPoint.x - centre.x) / cameraWidth * CANVAS_REFERENCE_RESOLUTION.x,
            (worldPoint.y - centre.y) / cameraHeight * CANVAS_REFERENCE_RESOLUTION.y);
    }

    public void showMenuScreen()
    {
        gameController.gameObject.SetActive(false);
        menuController.gameObject.SetActive(true);
        topCanvasController.sendBackToDefault();
        // Songs opened by a new level show as such.
        menuController.reloadSongEntryStates();
        backgroundController.StartMovement();
    }

    public void showGameScreen(int id)
    {
        menuController.gameObject.SetActive(false);
        gameController.gameObject.SetActive(true);
        gameController.reloadCurrentSong(gameController.songData.songsList[id]);
        topCanvasController.hideTopBar(0.1f);
        backgroundController.ForceStopMovement();
    }
}
