/*
 * Runs a falling-tile rhythm game. It keeps a pool of tile cubes cloned from rootTile, moves them
 * down every frame at `speed` rows per second, and recycles the lowest row to the top from the
 * song's tile rows. After the song's last tile it appends empty and key rows. A per-frame
 * coroutine raycasts touches or the mouse to press and release tiles and to detect taps on empty
 * space. The caller must run resetTiles before startPlaying: resetTiles builds the pool, fixes
 * STATIC_Z and starts touch handling, and startPlaying starts the recycling loop and the movement
 * in Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using SmartLocalization;

public class MovementController : MonoBehaviour
{
    /// <summary>
    /// Depth read from the root tile in resetTiles; every placed tile and the miss cube use it, so
    /// all tiles lie in one plane.
    /// </summary>
    private float STATIC_Z;
    /// <summary>
    /// Copied from the song in resetTiles. For song ID 20, moveItemOnTop adds one each time a row
    /// leaves the screen, so the end-of-song checks keep moving away.
    /// </summary>
    public int TOTAL_NUM_OF_TILES;
    [HideInInspector]
    public bool playing = false;
    private bool slowdown = false;
    private float previousDeltaTime;
    private Vector3 previousPos;

    /// <summary>
    /// Columns and horizontal bands used by getRelativePosFrom0ToXY; four each, matching the
    /// quarter-screen tile size.
    /// </summary>
    int[] tileGridSize = new[] { 4, 4 };

    public Tile rootTile;
    /// <summary>
    /// Ordered from bottom to top. Index 0 is the row that moveItemOnTop tests against the screen
    /// bottom and then recycles or removes.
    /// </summary>
    List<Tile> tileList = new List<Tile>();
    List<Tile> keysGoldTileList = new List<Tile>();
    /// <summary>
    /// Red cube moved over the tapped column when a tap misses every tile.
    /// </summary>
    BlankCube missTapCube;
    const int DEFAULT_NUM_OF_GENERATED_TILES = 8;
    /// <summary>
    /// Pool size built by resetTiles, capped at the song's tile count.
    /// </summary>
    int MAX_NUM_OF_GENERATED_TILES = DEFAULT_NUM_OF_GENERATED_TILES;
    /// <summary>
    /// Index into the song's tileRows for the next row to place. It starts at -2 so that the info
    /// and start tiles, which each add one, bring it to 0 before the first pattern row is read.
    /// </summary>
    int idCurrentTilerow = -2;
    Material blackCubeMaterial;
    Material transparentMaterial;
    Material startCubeMaterial;
    Material keyCubeMaterial;
    public Text startText;
    public Text infoText;
    public Text speedTextDebug;
    /// <summary>
    /// Rows per second. StopGame sets it to zero, and a missed tile negates it so the field scrolls
    /// back up.
    /// </summary>
    public static float speed = 2f;
    /// <summary>
    /// Set by startPlaying; Update uses it for the speed ramp of song ID 20.
    /// </summary>
    private float startTime;
    int moveOnTopCheckID;
    Coroutine touchHandleCoroutine;
    Coroutine moveItemOnTopCoroutine;
    /// <summary>
    /// Rows appended around each key block once the song's last tile is created.
    /// </summary>
    public int EMPTY_TILES_BEFORE_KEYS = 4;
    public int KEY_TILES_COUNT = 50;
    /// <summary>
    /// Key rows in the extra block that moveItemOnTop adds when the pool has shrunk to two rows.
    /// </summary>
    public int KEY_TILES_COUNT_FINAL = 10;
    public bool shouldGenerateKeys = true;
    Vector3 targetVector = new Vector3();
    /// <summary>
    /// Chooses the multi-finger touch path of HandleCubeTouch; when false, that coroutine reads the
    /// mouse instead.
    /// </summary>
    bool multitouchTest = true;
    /// <summary>
    /// Set after a DOUBLE row so that the next getRandomColumn call avoids both of that row's
    /// columns.
    /// </summary>
    bool previousWasDouble = false;
    /// <summary>
    /// Scratch reference reused for each tile in Update's movement loop.
    /// </summary>
    Cube temp;
    float yVelocity;

    /// <summary>
    /// Builds a nine-slice quad: a 4×4 vertex grid over a unit square centred at the origin. The
    /// outer cells map to a fixed 0.1 border of the texture, so the border does not stretch with
    /// the tile. It reads the cube's current y scale, so callers run it after
    /// sizeAndPositionFromTypeNew has sized the cube.
    /// </summary>
    private void CreateSlicedMesh(Cube cube)
    {
        Mesh mesh = new Mesh();

        cube.GetComponent<MeshFilter>().mesh = mesh;
        // Border size in local units, scaled against one row height so that the world-space border
        // stays the same. A standard row (scale y = cameraHeight/4) gives 0.1. A three-row hold
        // gives 0.1/3, which is again 0.1 of a row once scaled. The same value is used along x,
        // whose scale does not change, so side borders get thinner on taller tiles.
        float anchorSize = 0.1f / (cube.transform.localScale.y / (ScreenController.cameraHeight / 4f));
        float width = 1f;
        float height = 1f;
        float unit = 0.1f;
        // Vertex k sits at column k%4 and row k/4, with inner lines at the border distance from
        // each edge.
        mesh.vertices = new Vector3[] {
            new Vector3(0 - width/2, 0 - height/2,0),
            new Vector3(anchorSize - width/2, 0 - height/2,0),
            new Vector3(width - anchorSize - width/2, 0 - height/2,0),
            new Vector3(width - width/2, 0 - height/2,0),
            new Vector3(0 - width/2, anchorSize - height/2,0),
            new Vector3(anchorSize - width/2, anchorSize - height/2,0),
            new Vector3(width - anchorSize - width/2, anchorSize - height/2,0),
            new Vector3(width - width/2, anchorSize - height/2,0),
            new Vector3(0 - width/2, height - anchorSize - height/2,0),
            new Vector3(anchorSize - width/2, height - anchorSize - height/2,0),
            new Vector3(width - anchorSize - width/2, height - anchorSize - height/2,0),
            new Vector3(width - width/2, height - anchorSize - height/2,0),
            new Vector3(0 - width/2, height - height/2,0),
            new Vector3(anchorSize - width/2, height - height/2,0),
            new Vector3(width - anchorSize - width/2, height - height/2,0),
            new Vector3(width - width/2, height - height/2,0)};

        // The UVs use a fixed 0.1 border on every side, so the texture's edge band lands on the
        // border cells and only its middle stretches.
        mesh.uv = new Vector2[]{
            new Vector2(0,0),
            new Vector2(unit,0),
            new Vector2(1-unit,0),
            new Vector2(1,0),
            new Vector2(0,unit),
            new Vector2(unit,unit),
            new Vector2(1-unit,unit),
            new Vector2(1,unit),
            new Vector2(0,1-unit),
            new Vector2(unit,1-unit),
            new Vector2(1-unit,1-unit),
            new Vector2(1,1-unit),
            new Vector2(0,1),
            new Vector2(unit,1),
            new Vector2(1-unit,1),
            new Vector2(1,1)};

        // Two triangles per grid cell, nine cells in all. A cell whose lower-left vertex is v uses
        // v, v+4, v+5 and v, v+5, v+1.
        mesh.triangles = new int[]{
            0,4,5,
            0,5,1,
            1,5,6,
            1,6,2,
            2,6,7,
            2,7,3,
            4,8,9,
            4,9,5,
            5,9,10,
            5,10,6,
            6,10,11,
            6,11,7,
            8,12,13,
            8,13,9,
            9,13,14,
            9,14,10,
            10,14,15,
            10,15,11
        };
    }

    // Use this for initialization
    void Awake()
    {
        // Cloned from the root tile's cube and untagged, so the "pianotile" tag check in
        // HandleCubeTouch never treats a tap on it as a tile hit.
        missTapCube = Instantiate<Cube>(rootTile.quad);
        missTapCube.tag = "Untagged";
        missTapCube.t.GetComponent<Renderer>().material = Resources.Load("Materials/RedCubeMat", typeof(Material)) as Material;
        blackCubeMaterial = Resources.Load("Materials/CubeMat", typeof(Material)) as Material;
        transparentMaterial = Resources.Load("Materials/TransparentMat", typeof(Material)) as Material;
        startCubeMaterial = Resources.Load("Materials/StartCubeMat", typeof(Material)) as Material;
        keyCubeMaterial = Resources.Load("Materials/KeyCubeMat", typeof(Material)) as Material;

    }

    void Start()
    {
    }

    /// <summary>
    /// Resets the round's score counters, takes speed and tile count from the current song, and
    /// destroys the previous pool. It then builds the info tile, the start tile and the first
    /// pattern rows, and restarts the touch coroutine.
    /// </summary>
    public void resetTiles()
    {
        GameController.Instance.currentScore = 0;
        GameController.Instance.lastStarCountValue = 0;
        GameController.Instance.newCrowns = 0;
        GameController.Instance.newStars = 0;
        GameController.Instance.newXP = 0;
        GameController.Instance.newKeys = 0;
        ScreenController.MenuPlayer.currentTileGame = 0;
        skipMissTouch = false;
        finalKeys = false;
        PlayerController.PlayerInstance.levelChanged = false;

        speed = GameController.Instance.getCurrentSong().getRealSpeed(0);

        // Song ID 20 starts at a fixed speed that Update then raises with elapsed time.
        if (GameController.Instance.getCurrentSong().ID == 20)
        {
            speed = 4.5f;
        }

        STATIC_Z = rootTile.quad.t.position.z;

        TOTAL_NUM_OF_TILES = GameController.Instance.getCurrentSong().numberOfTiles;

        MAX_NUM_OF_GENERATED_TILES = DEFAULT_NUM_OF_GENERATED_TILES;
        // For example, a song with 5 tiles gets a pool of 5 instead of 8.
        if (MAX_NUM_OF_GENERATED_TILES > TOTAL_NUM_OF_TILES)
        {
            MAX_NUM_OF_GENERATED_TILES = TOTAL_NUM_OF_TILES;
        }

        // Songs already at three or more stars get no key rows after the end.
        if (PlayerController.Data.levelScores[GameController.Instance.getCurrentSong().ID].starCount >= 3)
        {
            shouldGenerateKeys = false;
        }
        else
        {
            shouldGenerateKeys = true;
        }


        playing = false;

        for (int i = 0; i < tileList.Count; i++)
        {
            // The double partner is a sibling under the same parent, not a child, so destroying
            // the tile would not remove it.
            if (tileList[i].quad.subQuadDouble != null) { Destroy(tileList[i].quad.subQuadDouble.gameObject); }
            Destroy(tileList[i].gameObject);
        }

        tileList.Clear();
        tileList = new List<Tile>();
        moveOnTopCheckID = 0;
        missTapCube.t.position = rootTile.quad.t.position;
        // Done before any tile is placed, because each placement below calls assignNextId.
        rootTile.quad.resetID();
        idCurrentTilerow = -2;

        //Info Tile
        tileList.Add(Instantiate(rootTile, this.gameObject.transform));
        // The first tile has nothing under it, so sizeAndPositionFromTypeNew puts it on the screen
        // bottom as a transparent strip one third of a row tall.
        sizeAndPositionFromTypeNew(tileList[0].quad, TileRow.Type.INFO);
        tileList[0].quad.t.GetComponent<Renderer>().material = transparentMaterial;
        CreateSlicedMesh(tileList[0].quad);

        // Anchors the info text to the bottom of the canvas, over the info strip.
        infoText.GetComponent<RectTransform>().localPosition = new Vector3(0, -ScreenController.CANVAS_REFERENCE_RESOLUTION.y / 2 + infoText.GetComponent<RectTransform>().sizeDelta.y / 2, 0);

        infoText.text = GameController.Instance.currentSong.title;
        infoText.transform.GetChild(0).GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("BEST_SCORE") + ": " + PlayerController.Data.levelScores[GameController.Instance.currentSong.ID].scoreCount;
        infoText.DOFade(1, 0);
        infoText.transform.GetChild(0).GetComponent<Text>().DOFade(1, 0);

        //Start Tile
        tileList.Add(Instantiate(rootTile, this.gameObject.transform));
        // Stacks on the info strip; the start tile is the first visible black-bordered row and
        // carries the start label.
        sizeAndPositionFromTypeNew(tileList[1].quad, TileRow.Type.START);
        CreateSlicedMesh(tileList[1].quad);
        tileList[1].quad.t.GetComponent<Renderer>().material = startCubeMaterial;
        tileList[1].quad.startText = startText;
        tileList[1].quad.startText.enabled = true;

        //Ostatní Tile
        for (int i = 2; i < MAX_NUM_OF_GENERATED_TILES; i++)
        {
            // Fills the pool from the song's pattern rows starting at tileRows[0]. HOLD and
            // MULTITAP advance the row index by more than one, so pool entries and pattern rows do
            // not pair one to one.
            tileList.Add(Instantiate(rootTile, this.gameObject.transform));
            sizeAndPositionFromTypeNew(tileList[i].quad, GameController.Instance.getCurrentSong().tileRows[idCurrentTilerow].type);
            CreateSlicedMesh(tileList[i].quad);

        }

        // Only one touch loop may run; a second one would press and release every tile twice per
        // frame.
        if (touchHandleCoroutine != null)
        {
            StopCoroutine(touchHandleCoroutine);
        }
        touchHandleCoroutine = StartCoroutine(HandleCubeTouch());
    }

    public void startPlaying()
    {
        startTime = Time.time;
        // The previous round's loop may still run, so only one loop ever recycles the rows.
        if (moveItemOnTopCoroutine != null)
        {
            StopCoroutine(moveItemOnTopCoroutine);
        }
        moveItemOnTopCoroutine = StartCoroutine(moveItemOnTop());

        infoText.DOFade(0, 0.5f);
        infoText.transform.GetChild(0).GetComponent<Text>().DOFade(0, 0.5f);
        playing = true;

    }

    /// <summary>
    /// Resets a cube's per-use state and stacks it on top of the current highest tile. It sizes and
    /// places the cube by row type and advances idCurrentTilerow by the number of pattern rows the
    /// tile covers.
    /// </summary>
    private void sizeAndPositionFromTypeNew(Cube cube, TileRow.Type type, bool addBefore = true)
    {
        // Recorded before the index advances, so the cube keeps the pattern row it was built from;
        // handleTileClick and checkIfTileRowType read it later.
        cube.IDtileRow = idCurrentTilerow;
        cube.assignNextId();

        cube.disableCircleSprite();
        cube.isHold = false;
        cube.isKey = false;
        cube.getRenderer().material = blackCubeMaterial;
        cube.wasClicked = false;

        float yPos = -ScreenController.cameraHeight / 2;

        int count = tileList.Count;

        // With addBefore, the caller has already appended the new tile, so the current top is at
        // count-2. Recycling passes false while the cube is still at index 0, so the top is at
        // count-1.
        if (count > 1)
        {
            if (addBefore)
            {
                yPos = tileList[count - 2].quad.getTopEdgePositionY();
            }
            else
            {
                yPos = tileList[count - 1].quad.getTopEdgePositionY();
            }
        }

        // A DOUBLE row uses column pairs 0 and 2 or 1 and 3: the cube takes rand and its partner
        // takes rand+2.
        if (type == TileRow.Type.DOUBLE)
        {
            cube.t.localScale = new Vector3(ScreenController.cameraWidth / 4f, ScreenController.cameraHeight / 4, 1);
            int rand = Utils.r.Next(0, 2);

            // Avoids both columns already used. For example, if lastRandomColumn is 2, rand 0 is
            // rejected and 1 is chosen. There is always one value left, because lastRandomColumn
            // can rule out at most one of 0 and 1.
            while (rand == lastRandomColumn || rand + 2 == lastRandomColumn)
            {
                rand = Utils.r.Next(0, 2);
            }

            cube.t.position = new Vector3(recalcXfromLeftBorder(rand), (cube.t.localScale.y / 2 + yPos), STATIC_Z);

            // The partner is created once and reused while the cube keeps it; recycling destroys
            // it and clears the field before a new type is placed.
            if (cube.subQuadDouble == null)
            {
                cube.subQuadDouble = Instantiate<Cube>(cube);
                cube.subQuadDouble.t.parent = cube.t.parent;
                cube.subQuadDouble.getRenderer().material = blackCubeMaterial;
                CreateSlicedMesh(cube.subQuadDouble);
            }

            cube.subQuadDouble.t.position = new Vector3(recalcXfromLeftBorder(rand + 2), cube.t.position.y, STATIC_Z);

            // Stores the left column; getRandomColumn adds 2 to get the right one.
            lastRandomColumn = rand;
            previousWasDouble = true;
            idCurrentTilerow++;

        }

        else if (type == TileRow.Type.STANDARD)
        {

            cube.t.localScale = new Vector3(ScreenController.cameraWidth / 4f, ScreenController.cameraHeight / 4, 1);
            cube.t.position = new Vector3(recalcXfromLeftBorder(getRandomColumn()), (cube.t.localScale.y / 2 + yPos), STATIC_Z);
            idCurrentTilerow++;

        }

        else if (type == TileRow.Type.KEY)
        {
            cube.t.localScale = new Vector3(ScreenController.cameraWidth / 4f, ScreenController.cameraHeight / 4, 1);
            cube.t.position = new Vector3(recalcXfromLeftBorder(getRandomColumn()), (cube.t.localScale.y / 2 + yPos), STATIC_Z);
            cube.getRenderer().material = keyCubeMaterial;
            cube.isKey = true;
            idCurrentTilerow++;

        }

        else if (type == TileRow.Type.EMPTY)
        {
            cube.t.localScale = new Vector3(ScreenController.cameraWidth / 4f, ScreenController.cameraHeight / 4, 1);
            cube.t.position = new Vector3(recalcXfromLeftBorder(getRandomColumn()), (cube.t.localScale.y / 2 + yPos), STATIC_Z);
            cube.getRenderer().material = transparentMaterial;
            idCurrentTilerow++;

        }

        else if (type == TileRow.Type.MULTITAP)
        {
            // A 2×2 block. recalcXfromLeftBorder(1.5) gives 1.5·w/4 − 3w/8 = 0, which centres it
            // horizontally. It covers two pattern rows.
            cube.t.localScale = new Vector3(ScreenController.cameraWidth / 2f, ScreenController.cameraHeight / 2, 1);
            cube.t.position = new Vector3(recalcXfromLeftBorder(1.5f), (cube.t.localScale.y / 2 + yPos), STATIC_Z);
            idCurrentTilerow += 2;

        }

        else if (type == TileRow.Type.HOLD)
        {
            // Height is `length` rows. Scale and advance both read the row at the current index,
            // so the index has to move only after the scale is set.
            cube.isHold = true;
            cube.t.localScale = new Vector3(ScreenController.cameraWidth / 4f, ScreenController.cameraHeight / 4 * GameController.Instance.getCurrentSong().tileRows[idCurrentTilerow].length, 1);
            cube.t.position = new Vector3(recalcXfromLeftBorder(getRandomColumn()), (cube.t.localScale.y / 2 + yPos), STATIC_Z);

            cube.initCircleSprite();
          
            idCurrentTilerow += GameController.Instance.getCurrentSong().tileRows[idCurrentTilerow].length;

        }
        else if (type == TileRow.Type.START)
        {
            cube.t.localScale = new Vector3(ScreenController.cameraWidth / 4f, ScreenController.cameraHeight / 4, 1);
            cube.t.position = new Vector3(recalcXfromLeftBorder(getRandomColumn()), (cube.t.localScale.y / 2 + yPos), STATIC_Z);
            idCurrentTilerow++;

        } else if (type == TileRow.Type.INFO)
        {
            // One third of a row tall, which is the strip under the start tile.
            cube.t.localScale = new Vector3(ScreenController.cameraWidth / 4f, ScreenController.cameraHeight / 4/3f, 1);
            cube.t.position = new Vector3(recalcXfromLeftBorder(getRandomColumn()), (cube.t.localScale.y / 2 + yPos), STATIC_Z);
            idCurrentTilerow++;

        }

        else
        {
            // Other types only consume a pattern row; the cube keeps the scale and position from
            // its previous use.
            idCurrentTilerow++;
        }
    }

    /// <summary>
    /// Maps a column index to the world x of that column's centre, with the camera centred on x =
    /// 0. With cameraWidth 4: column 0 gives -1.5, column 3 gives 1.5 and 1.5 gives 0.
    /// </summary>
    private float recalcXfromLeftBorder(float x)
    {
        float cameraXRatio = ScreenController.cameraWidth / 4;
        return x * cameraXRatio - (ScreenController.cameraWidth / 2 - (cameraXRatio / 2f));
    }

    /// <summary>
    /// Same mapping along y, with quarter-height rows counted up from the screen bottom. scaleY
    /// does not enter the result.
    /// </summary>
    private float recalcYfrom0(float y, float scaleY)
    {
        float cameraYRatio = ScreenController.cameraHeight / 4;
        return y * cameraYRatio - (ScreenController.cameraHeight / 2 - (cameraYRatio / 2f));
    }

    /// <summary>
    /// Ends a round. It stops the song and touch handling, and sets speed to zero so Update's
    /// reverse-scroll end check, which needs speed below zero, cannot call this again.
    /// </summary>
    public void StopGame()
    {
        GameController.Instance.stopSong();
        StopCoroutine(touchHandleCoroutine);
        speed = 0f;
        GameController.Instance.showTopBarAfterScoreAdd();

        // A level-up dialog takes precedence; otherwise six stars counts as a win.
        if (PlayerController.PlayerInstance.levelChanged)
        {
            MenuController.Instance.progressDialog.showLevelUp(PlayerController.PlayerInstance);
        }
        else
        {
            if (GameController.Instance.getStarCount() == 6)
            {
                GameController.Instance.showWinDialog();
            }
            else
            {
                GameController.Instance.showLoseDialog();
            }
        }
        playing = false;
    }

    /// <summary>
    /// Frame count and summed delta time since this component first updated; they are never reset,
    /// so the average covers the whole session.
    /// </summary>
    int _UPDATE_frameCounter;
    float _UPDATE_deltaTimeAccumulator;
    float MySmoothDeltaTime;

    void Update()
    {
        _UPDATE_frameCounter++;
        _UPDATE_deltaTimeAccumulator += Time.deltaTime;
        // Running mean frame time, used instead of the raw delta so that a single slow frame does
        // not make tiles jump.
        MySmoothDeltaTime = _UPDATE_deltaTimeAccumulator / _UPDATE_frameCounter;

        if (playing && tileList.Count > 0)
        {
            // After a miss, speed is negative. Once the lowest tile's bottom edge climbs back
            // above the screen bottom, the round ends. It is checked every third frame.
            if (_UPDATE_frameCounter % 3 == 0 &&
                speed < 0 && tileList[0].quad.getBottomEdgePositionY() > -ScreenController.cameraHeight / 2 && playing)
            {
                StopGame();
            }

            
            // A normal, unclicked, non-empty tile has slid past the bottom edge by more than a
            // tenth of a row. The song stops, and the negated speed scrolls the field back up
            // until the first check calls StopGame. The autoplayer taps tiles only once they are
            // off screen, so none of its tiles counts as missed.
            if (_UPDATE_frameCounter % 3 == 0 && playing && !GameController.Instance.AUTOPLAYER && !tileList[0].quad.isKey && !checkIfTileRowType(tileList[0].quad.IDtileRow, TileRow.Type.EMPTY)
                && !tileList[0].quad.wasClicked && tileList[0].quad.ID >= 0 && tileList[0].quad.getBottomEdgePositionY() + (ScreenController.cameraHeight / 4f) <= (-ScreenController.cameraHeight / 2) + (ScreenController.cameraHeight / 4f * 0.1f))
            {
                GameController.Instance.stopSong();
                speed *= -1;
            }
            

            for (int i = 0; i < tileList.Count; i++)
            {
                temp = tileList[i].quad;

                targetVector.x = temp.t.position.x;

                // Shift = speed × row height × mean frame time, since 1/(1/x) is x. For speed 2,
                // cameraHeight 10 and 1/60 s, each frame moves 2 × 2.5 / 60 ≈ 0.083 units.
                targetVector.y = temp.t.position.y - speed * (ScreenController.cameraHeight / 4f) / (1f / MySmoothDeltaTime);
                targetVector.z = STATIC_Z;
                temp.t.position = targetVector;

                // The double partner is not in tileList, so it follows its cube's y here.
                if (temp.subQuadDouble != null)
                {
                    temp.subQuadDouble.t.position = new Vector3(temp.subQuadDouble.t.position.x, temp.t.position.y, STATIC_Z);
                }
            }
        }

        // Song ID 20 ramps up by one row per second for each minute of play; at 90 s the speed is
        // 6. The speed > 0 test keeps the ramp from undoing the reverse scroll after a miss.
        if (playing && speed > 0f && GameController.Instance.currentSong.ID == 20)
        {
            speed = 4.5f + (((Time.time - startTime) / 60f));
        }

        // Stored each frame; not read again in this class.
        previousDeltaTime = Time.deltaTime;
    }


    /// <summary>
    /// Closed-form exponential approach from pastPosition toward a target that moved from
    /// pastTargetPosition to targetPosition. It divides by speed·time, so both must be non-zero.
    /// </summary>
    Vector3 SuperSmoothLerp(Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float time, float speed)
    {
        Vector3 f = pastPosition - pastTargetPosition + (targetPosition - pastTargetPosition) / (speed * time);
        return targetPosition - (targetPosition - pastTargetPosition) / (speed * time) + f * Mathf.Exp(-speed * time);
    }

    /// <summary>
    /// Simplifies to target − (target − past)·(1 − e^(−st))/(st). With past 0, target 10 and st 1,
    /// this gives 10 − 10·0.632 ≈ 3.68. Large st approaches the target.
    /// </summary>
    Vector3 SuperSmoothLerpMin(Vector3 pastPosition, Vector3 targetPosition, float time, float speed)
    {
        Vector3 f = (targetPosition - pastPosition) / (speed * time);
        return targetPosition - (targetPosition - pastPosition) / (speed * time) + f * Mathf.Exp(-speed * time);
    }

    /// <summary>
    /// Scalar form of SuperSmoothLerpMin with the same formula and the same non-zero speed·time
    /// requirement.
    /// </summary>
    float SuperSmoothLerpMinSingleAxis(float pastPosition, float targetPosition, float time, float speed)
    {
        float f = (targetPosition - pastPosition) / (speed * time);
        return targetPosition - (targetPosition - pastPosition) / (speed * time) + f * Mathf.Exp(-speed * time);
    }

    /// <summary>
    /// Linear blend of current toward target by speed·time; 0.25 moves a quarter of the way.
    /// previousPosition does not enter the result.
    /// </summary>
    Vector3 CustomMoveOverTime(Vector3 previousPosition, Vector3 currentPosition, Vector3 targetPosition, float time, float speed)
    {
        return (1 - speed * time) * currentPosition + (speed * time) * targetPosition;
    }

    List<Cube> hitList = new List<Cube>();

    /// <summary>
    /// Links a finger ID to the cube that finger first pressed, so the release can be sent to that
    /// cube after the finger slides off.
    /// </summary>
    class TouchTile
    {
        public Touch touch;
        public int fingerID;
        public Cube cube;

        public TouchTile(Touch touch, Cube cube)
        {
            this.touch = touch;
            this.fingerID = touch.fingerId;
            this.cube = cube;
        }

    };

    /// <summary>
    /// One entry per finger holding a tile. Entries are added only by registerTouchWithHitTile and
    /// removed by unregisterTouch.
    /// </summary>
    List<TouchTile> touchesWithHits = new List<TouchTile>();

    /// <summary>
    /// Returns true when this finger already owns cube c, or when a Began touch claims it. A finger
    /// that now touches a different cube releases its earlier one, but its entry stays until
    /// unregisterTouch removes it. A touch that slides onto an unclaimed cube without Began returns
    /// false, so sliding never presses a tile.
    /// </summary>
    bool registerTouchWithHitTile(Touch t, Cube c)
    {
        bool ret = false;

        for (int i = 0; i < touchesWithHits.Count; i++)
        {
            if (touchesWithHits[i].touch.fingerId == t.fingerId && touchesWithHits[i].cube.ID == c.ID)
            {
                ret = true;
            }
            else if (touchesWithHits[i].touch.fingerId == t.fingerId)
            {
                touchesWithHits[i].cube.OnPointerReleased();
                GameController.Instance.handleTileRelease(touchesWithHits[i].cube.ID);
            }

        }

        if (!ret && t.phase == TouchPhase.Began)
        {
            touchesWithHits.Add(new TouchTile(t, c));
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Removes only the first entry for the finger, which is its only entry as long as each finger
    /// is added once.
    /// </summary>
    void unregisterTouch(Touch t)
    {
        for (int i = 0; i < touchesWithHits.Count; i++)
        {
            if (touchesWithHits[i].touch.fingerId == t.fingerId)
            {
                touchesWithHits.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Drops fingers that lifted or were cancelled this frame; HandleCubeTouch runs it after
    /// handling all touches.
    /// </summary>
    void clearOldTouches()
    {
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].phase == TouchPhase.Canceled || Input.touches[i].phase == TouchPhase.Ended)
            {
                unregisterTouch(Input.touches[i]);
            }
        }
    }

    bool isThisTouchWithCube(Touch t)
    {
        for (int i = 0; i < touchesWithHits.Count; i++)
        {
            if (touchesWithHits[i].touch.fingerId == t.fingerId)
            {
                return true;
            }
        }

        return false;
    }

    Cube getCubeFromTouch(Touch t)
    {
        for (int i = 0; i < touchesWithHits.Count; i++)
        {
            if (touchesWithHits[i].touch.fingerId == t.fingerId)
            {
                return touchesWithHits[i].cube;
            }
        }

        return null;
    }

    /// <summary>
    /// -1 means no column has been used yet, so the first pick is unconstrained.
    /// </summary>
    int lastRandomColumn = -1;

    /// <summary>
    /// Per-frame input loop, started by resetTiles and stopped by StopGame. A tile hit presses a
    /// tile once and keeps it pressed. A hit on nothing releases the held tile and may count as a
    /// miss through getRelativePosFrom0ToXY. It waits while the game is paused.
    /// </summary>
    IEnumerator HandleCubeTouch()
    {
        Cube hitTile = null;

        if (multitouchTest)
        {
            // Clears finger ownership left from a previous round.
            touchesWithHits = new List<TouchTile>();
        }

        while (true)
        {

            while (GameController.Instance.paused)
            {
                yield return new WaitForEndOfFrame();
            }

            if (multitouchTest)
            {
                for (int i = 0; i < Input.touches.Length; i++)
                {
                    ray = Camera.main.ScreenPointToRay(Input.touches[i].position);

                    if (Physics.Raycast(ray, out hit) && hit.transform.tag == "pianotile")
                    {

                        hitTile = hit.collider.GetComponent<Cube>();

                        if (registerTouchWithHitTile(Input.touches[i], hitTile))
                        {
                            if (!hitTile.wasClicked &&
                                    hitTile.isValidHoldStartPosition(hit.point))
                            {
                                // Before play starts, only a cube with ID -1 can be pressed.
                                if (playing || hitTile.ID == -1)
                                {

                                    hitTile.setHitPos(hit.point);

                                    hitTile.OnPointerDown();
                                    hitTile.wasClicked = true;

                                    // Passes the cube's pattern row, which GameController uses to
                                    // score the hit.
                                    GameController.Instance.handleTileClick(hitTile.IDtileRow, hitTile);
                                }
                            }


                            // Sent every frame the finger stays on a clicked tile, including the
                            // frame of the first press.
                            if (hitTile.wasClicked)
                            {

                                hitTile.OnPointerPressed();

                            }


                            // && binds tighter than ||, so a cancelled touch releases the tile
                            // whether or not it was clicked.
                            if (hitTile.wasClicked && Input.touches[i].phase == TouchPhase.Ended
                                || Input.touches[i].phase == TouchPhase.Canceled)
                            {
                                hitTile.OnPointerReleased();
                                GameController.Instance.handleTileRelease(hitTile.ID);
                            }


                        }
                    }
                    else
                    {
                        // The ray hit no tile: release whatever this finger was holding, then
                        // treat a new press as a possible miss.
                        if (playing)
                        {
                            if (isThisTouchWithCube(Input.touches[i]))
                            {
                                Cube tempCube = getCubeFromTouch(Input.touches[i]);

                                // The tile this finger holds; the last hit (hitTile) may belong
                                // to another finger.
                                if (tempCube != null)
                                {
                                    tempCube.OnPointerPressed();
                                    tempCube.OnPointerReleased();
                                }

                                if (tempCube != null)
                                {
                                    tempCube.OnPointerReleased();
                                    GameController.Instance.handleTileRelease(tempCube.ID);
                                    unregisterTouch(Input.touches[i]);
                                }

                            }

                            // In the touch path, this relies on Unity's touch-to-mouse emulation
                            // reporting a mouse press on the frame a touch begins. skipMissTouch
                            // disables misses during the key section.
                            if (Input.GetMouseButtonDown(0) && !skipMissTouch)
                            {
                                getRelativePosFrom0ToXY(Input.mousePosition);
                            }
                        }

                    }
                }

                clearOldTouches();
            }

            else
            {

                // Single-pointer path: lastPressedCube and isMousePressed track the one held tile.
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                if (Physics.Raycast(ray, out hit) && hit.transform.tag == "pianotile")
                {
                    hitTile = hit.collider.GetComponent<Cube>();

                    if (hitTile != null && Input.GetMouseButtonDown(0) && !hitTile.wasClicked &&
                        hitTile.isValidHoldStartPosition(hit.point))
                    {

                        if (playing || hitTile.ID == -1)
                        {
                            isMousePressed = true;
                            lastMousePosition = hit.point;
                            hitTile.OnPointerDown();

                            lastPressedCube = hitTile;
                            hitTile.wasClicked = true;

                            GameController.Instance.handleTileClick(hitTile.IDtileRow, hitTile);
                        }

                    }

                    if (isMousePressed)
                    {
                        // Sends the press point saved at mouse down, not the current hit, to
                        // whichever tile is under the cursor now.
                        hitTile.OnPointerPressed(lastMousePosition);
                    }

                    // Releases only over the same cube that was pressed.
                    if (hitTile != null && Input.GetMouseButtonUp(0) && lastPressedCube == hitTile)
                    {
                        isMousePressed = false;
                        hitTile.OnPointerReleased();

                        GameController.Instance.handleTileRelease(hitTile.ID);
                    }

                }
                else
                {
                    if (playing)
                    {
                        if (isMousePressed)
                        {
                            // hitTile keeps its value across frames of this coroutine, so here it
                            // is the last tile the cursor was over.
                            if (hitTile != null)
                            {
                                hitTile.OnPointerReleased();
                            }
                            isMousePressed = false;
                            GameController.Instance.handleTileRelease(hitTile.ID);
                        }

                        if (Input.GetMouseButtonDown(0) && !skipMissTouch)
                        {
                            getRelativePosFrom0ToXY(Input.mousePosition);
                        }
                    }

                }
            }

            // Runs once per frame.
            yield return null;
        }

    }

    Ray ray;
    RaycastHit hit;
    Vector3 lastMousePosition;
    Cube lastPressedCube;
    /// <summary>
    /// True between a mouse press on a tile and its release in the mouse path.
    /// </summary>
    bool isMousePressed;
    int checkOffset;
    /// <summary>
    /// True while the key rows pass, so taps on empty space are not misses.
    /// </summary>
    bool skipMissTouch = false;
    [HideInInspector]
    public bool finalKeys = false;

    /// <summary>
    /// Maps a screen point to a column and band. If the point falls inside most of a tile
    /// row's height, that counts as a miss: play stops and the red cube flashes three times before
    /// StopGame.
    /// </summary>
    Vector2 getRelativePosFrom0ToXY(Vector3 pos)
    {
        float column = 0f;
        float band = 0f;
        // Converts screen pixels to camera units measured from the bottom-left corner.
        float cameraX = pos.x / (Screen.width / ScreenController.cameraWidth);
        float cameraY = pos.y / (Screen.height / ScreenController.cameraHeight);
        // Same height, shifted so that 0 is the screen centre, which matches the tile positions
        // set by sizeAndPositionFromTypeNew.
        float worldY = pos.y / (Screen.height / ScreenController.cameraHeight) - ScreenController.cameraHeight / 2;

        // Counts the column borders the point lies past. At 60% of the width, the 25% and 50%
        // borders pass, giving column 2.
        for (int x = 1; x < tileGridSize[0]; x++)
        {
            if (cameraX >= x * ScreenController.cameraWidth / 4)
            {
                column++;
            }
        }

        for (int y = 1; y < tileGridSize[1]; y++)
        {
            if (cameraY >= y * ScreenController.cameraHeight / 4)
            {
                band++;
            }
        }

        for (int i = 0; i < tileList.Count; i++)
        {
            // Any row counts, whatever its column, because this runs only when the ray hit no
            // tile. The tap must be 15% of a row above the row's bottom and 10% below its top.
            // Taps near row boundaries are forgiven: with a 2.5-unit row, the outer 0.375 below
            // and 0.25 above are ignored.
            if (worldY <= tileList[i].quad.getTopEdgePositionY() - (ScreenController.cameraHeight / 4f) * 0.1f && worldY >= tileList[i].quad.getBottomEdgePositionY() + (ScreenController.cameraHeight / 4f) * 0.15f)
            {
                playing = false;
                GameController.Instance.stopSong();
                missTapCube.t.localScale = tileList[i].quad.t.localScale;
                missTapCube.t.position = new Vector3(recalcXfromLeftBorder(column), tileList[i].quad.t.position.y, STATIC_Z);
                Material missTapMaterial = missTapCube.t.GetComponent<Renderer>().material;
                missTapMaterial.color = Color.red;
                // The fade runs three times, and only then does StopGame show the result dialog.
                missTapMaterial.DOFade(0, 0.4f).SetLoops(3).OnComplete(() =>
                {
                    StopGame();
                });
            }
        }

        return new Vector2(column, band);
    }

    /// <summary>
    /// Every 0.1 s, once the lowest tile has fully left the screen, it updates the pool. Until the
    /// song's last tile is created, the lowest tile is recycled to the top. When the last tile is
    /// created, empty and key blocks are appended. After that, recycling is limited and the lowest
    /// tile is destroyed instead. A final key block is added when two tiles remain. An empty pool
    /// ends the round.
    /// </summary>
    IEnumerator moveItemOnTop()
    {
        while (true)
        {
            if (shouldGenerateKeys)
            {
                // Key rows pushed after the song shift every later ID threshold; with 4 empty rows
                // and 50 keys this is 52.
                checkOffset = (EMPTY_TILES_BEFORE_KEYS - 1 + KEY_TILES_COUNT) - 1;
            }
            else
            {
                checkOffset = 0;
            }

            if (tileList.Count > 0 && tileList[0] != null)
            {
                if (tileList[0].quad.getTopEdgePositionY() <= -ScreenController.cameraHeight / 2)
                {

                    if (GameController.Instance.getCurrentSong().ID == 20)
                    {
                        TOTAL_NUM_OF_TILES++;

                        // Song ID 20 loops its pattern once the index runs past the last row.
                        if (GameController.Instance.getCurrentSong().tileRows.Count - 1 < idCurrentTilerow)
                        {
                            idCurrentTilerow = 0;
                        }
                    }

                    // The song's last tile has left the screen: the music stops, with applause if
                    // key rows follow.
                    if (tileList[0].quad.ID == TOTAL_NUM_OF_TILES - 1)
                    {
                        if (shouldGenerateKeys)
                        {
                            GameController.Instance.stopSongAndPlayApplause();
                        }
                        else
                        {
                            GameController.Instance.stopSong();
                        }
                    }

                    // The autoplayer taps each tile only as it leaves the screen.
                    if (GameController.Instance.AUTOPLAYER)
                    {

                        tileList[0].quad.OnPointerAutoplayer();
                        GameController.Instance.handleTileClick(tileList[0].quad.IDtileRow, tileList[0].quad);
                    }

                    //Generuj znovu
                    if (Cube.lastCreatedID < TOTAL_NUM_OF_TILES - 1)
                    {
                        // Recycling: clears the old cube's extras, gives it the next pattern row,
                        // and moves it to the end of the list. It is appended before index 0 is
                        // removed, so the count-1 top-edge lookup in sizeAndPositionFromTypeNew
                        // still sees the current top.
                        if (tileList[0].quad.subQuadDouble != null) { Destroy(tileList[0].quad.subQuadDouble.gameObject); tileList[0].quad.subQuadDouble = null; }
                        if (tileList[0].quad.startText != null) { tileList[0].quad.startText.enabled = false; }
                        tileList[0].quad.disableCircleSprite();

                        sizeAndPositionFromTypeNew(tileList[0].quad, GameController.Instance.getCurrentSong().tileRows[idCurrentTilerow].type, false);
                        CreateSlicedMesh(tileList[0].quad);

                        tileList.Add(tileList[0]);
                        tileList.RemoveAt(0);
                    }

                    else if (Cube.lastCreatedID == (TOTAL_NUM_OF_TILES - 1))
                    {
                        // The bottom tile stays in place this tick. With default counts, this
                        // appends 4 empty rows, 50 keys and 4 empty rows (58 tiles), or only 4
                        // empty rows when keys are off. The pattern then restarts.
                        int tmpC = tileList.Count;

                        if (shouldGenerateKeys)
                        {
                            for (int i = tmpC; i < tmpC + EMPTY_TILES_BEFORE_KEYS; i++)
                            {
                                tileList.Add(Instantiate(rootTile, this.gameObject.transform));
                                sizeAndPositionFromTypeNew(tileList[i].quad, TileRow.Type.EMPTY);
                                CreateSlicedMesh(tileList[i].quad);
                            }



                            // Vlozeny klice

                            tmpC = tileList.Count;

                            for (int i = tmpC; i < tmpC + KEY_TILES_COUNT; i++)
                            {
                                tileList.Add(Instantiate(rootTile, this.gameObject.transform));
                                sizeAndPositionFromTypeNew(tileList[i].quad, TileRow.Type.KEY);
                                CreateSlicedMesh(tileList[i].quad);
                            }
                        }

                        tmpC = tileList.Count;

                        for (int i = tmpC; i < tmpC + EMPTY_TILES_BEFORE_KEYS; i++)
                        {
                            tileList.Add(Instantiate(rootTile, this.gameObject.transform));
                            sizeAndPositionFromTypeNew(tileList[i].quad, TileRow.Type.EMPTY);
                            CreateSlicedMesh(tileList[i].quad);
                        }

                        idCurrentTilerow = 0;
                    }
                    else
                    {
                        bool tileHandled = false;

                        // Further recycling needs a pool below MAX+2 and lastCreatedID above
                        // (TOTAL−1)+(EMPTY−1)+checkOffset. It also needs lastCreatedID below the
                        // bound in the next test. With TOTAL 100 and default counts, the range is
                        // 155 to 360.
                        if (tileList.Count < MAX_NUM_OF_GENERATED_TILES + 2 && Cube.lastCreatedID > (TOTAL_NUM_OF_TILES - 1) + (EMPTY_TILES_BEFORE_KEYS - 1) + (checkOffset))
                        {

                            if (Cube.lastCreatedID < (((TOTAL_NUM_OF_TILES + 1) * 3 + (EMPTY_TILES_BEFORE_KEYS - 1)) + ((checkOffset > 0 ? checkOffset + 3 : checkOffset + 1))))
                            {
                                if (shouldGenerateKeys)
                                {
                                    // With TOTAL 100 and default counts, this adds 4 more empty
                                    // rows when lastCreatedID equals 257.
                                    if (Cube.lastCreatedID == (TOTAL_NUM_OF_TILES * 2 + (EMPTY_TILES_BEFORE_KEYS) + ((EMPTY_TILES_BEFORE_KEYS)) + KEY_TILES_COUNT - 1))
                                    {
                                        int tmpC = tileList.Count;

                                        for (int i = tmpC; i < tmpC + EMPTY_TILES_BEFORE_KEYS; i++)
                                        {
                                            tileList.Add(Instantiate(rootTile, this.gameObject.transform));
                                            sizeAndPositionFromTypeNew(tileList[i].quad, TileRow.Type.EMPTY);
                                            CreateSlicedMesh(tileList[i].quad);
                                        }

                                        idCurrentTilerow = 0;
                                    }
                                }
                                else
                                {
                                    // Without keys, checkOffset is 0; with TOTAL 100 and 4 empty
                                    // rows, this fires at 203.
                                    if (Cube.lastCreatedID == TOTAL_NUM_OF_TILES * 2 + (EMPTY_TILES_BEFORE_KEYS - 1))
                                    {
                                        int tmpC = tileList.Count;

                                        for (int i = tmpC; i < tmpC + EMPTY_TILES_BEFORE_KEYS; i++)
                                        {
                                            tileList.Add(Instantiate(rootTile, this.gameObject.transform));
                                            sizeAndPositionFromTypeNew(tileList[i].quad, TileRow.Type.EMPTY);
                                            CreateSlicedMesh(tileList[i].quad);
                                        }

                                        idCurrentTilerow = 0;
                                    }
                                }


                                if (tileList[0].quad.subQuadDouble != null) { Destroy(tileList[0].quad.subQuadDouble.gameObject); tileList[0].quad.subQuadDouble = null; }
                                if (tileList[0].quad.startText != null) { tileList[0].quad.startText.enabled = false; }
                                tileList[0].quad.disableCircleSprite();

                                sizeAndPositionFromTypeNew(tileList[0].quad, GameController.Instance.getCurrentSong().tileRows[idCurrentTilerow].type, false);
                                CreateSlicedMesh(tileList[0].quad);

                                tileList.Add(tileList[0]);
                                tileList.RemoveAt(0);
                                tileHandled = true;
                            }
                        }

                        // The pool has shrunk to two tiles and the round is short of six stars.
                        // The second tile must have been clicked, or the autoplayer must be on.
                        // One final key block is then added, once per round, since resetTiles
                        // clears finalKeys.
                        if (!tileHandled && GameController.Instance.getStarCount() < 6 && tileList.Count == 2)
                        {
                            if (!tileList[1].quad.wasClicked && GameController.Instance.AUTOPLAYER || tileList[1].quad.wasClicked)
                            {
                                if (!finalKeys)
                                {

                                    //vlozi posledni klice
                                    int tmpC = tileList.Count;

                                    for (int i = tmpC; i < tmpC + EMPTY_TILES_BEFORE_KEYS; i++)
                                    {
                                        tileList.Add(Instantiate(rootTile, this.gameObject.transform));
                                        sizeAndPositionFromTypeNew(tileList[i].quad, TileRow.Type.EMPTY);
                                        CreateSlicedMesh(tileList[i].quad);
                                    }

                                    idCurrentTilerow = 0;

                                    // Vlozeny posledni klice

                                    tmpC = tileList.Count;

                                    for (int i = tmpC; i < tmpC + KEY_TILES_COUNT_FINAL; i++)
                                    {
                                        tileList.Add(Instantiate(rootTile, this.gameObject.transform));
                                        sizeAndPositionFromTypeNew(tileList[i].quad, TileRow.Type.KEY);
                                        CreateSlicedMesh(tileList[i].quad);
                                    }

                                    finalKeys = true;
                                    idCurrentTilerow = 0;
                                    tileHandled = true;
                                }


                            }
                        }

                        // Nothing refilled the pool, so the lowest tile is destroyed and the pool
                        // shrinks by one.
                        if (!tileHandled)
                        {
                            if (tileList[0].quad.subQuadDouble != null) { Destroy(tileList[0].quad.subQuadDouble.gameObject); }

                            Destroy(tileList[0].quad.gameObject);
                            Destroy(tileList[0].gameObject);
                            tileList.RemoveAt(0);
                        }
                    }


                    if (tileList.Count > 0 && shouldGenerateKeys)
                    {
                        // Misses are disabled from the row after the song's end. They are enabled
                        // again when the lowest tile's ID reaches TOTAL+1+EMPTY+KEY, which is 155
                        // with TOTAL 100 and default counts.
                        if (tileList[0].quad.ID == TOTAL_NUM_OF_TILES + 1)
                        {
                            skipMissTouch = true;
                        }

                        if (skipMissTouch && tileList[0].quad.ID == TOTAL_NUM_OF_TILES + 1 + EMPTY_TILES_BEFORE_KEYS + KEY_TILES_COUNT)
                        {
                            skipMissTouch = false;
                        }
                    }
                }
            }
            else
            {
                // An empty pool ends the round if it is still playing, and this loop exits.
                if (playing)
                {
                    StopGame();
                }

                yield break;
            }

            // Handles at most one departed tile per tick; at speed 4.5, 0.45 rows pass in each 0.1
            // s tick.
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Picks a column 0 to 3 that differs from the last one. After a DOUBLE row it also avoids that
    /// row's right column. For example, after the pair 1 and 3, only 0 or 2 can come out.
    /// </summary>
    int getRandomColumn()
    {
        int rand = Utils.r.Next(0, 4);

        if (previousWasDouble)
        {
            while (rand == lastRandomColumn || rand == lastRandomColumn + 2)
            {
                rand = Utils.r.Next(0, 4);
            }
            previousWasDouble = false;
        }
        else
        {
            while (rand == lastRandomColumn)
            {
                rand = Utils.r.Next(0, 4);
            }
        }
        lastRandomColumn = rand;
        return rand;
    }


    bool checkIfTileRowType(int tileRowId, TileRow.Type type)
    {
        // The info and start tiles are placed with pattern rows -2 and -1, so they never match any
        // type.
        if (tileRowId < 0)
        {
            return false;
        }
        else
        {
            // Every ID past the last pattern row is generated filler, counted as EMPTY or KEY. The
            // miss check uses this to exempt them.
            if (GameController.Instance.getCurrentSong().tileRows.Count > tileRowId)
            {
                return GameController.Instance.getCurrentSong().tileRows[tileRowId].type == type;
            }
            else
            {
                if (type == TileRow.Type.EMPTY || type == TileRow.Type.KEY)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
