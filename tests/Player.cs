using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A player at the example host: a new game with its save file in a temporary folder, and taps on
/// the tiles it sees.
/// </summary>
public class Player : Host
{
    public readonly string SaveFolder;

    public Player(string saveFolder = null) : base(saveFolder ??= Path.Combine(Path.GetTempPath(), "tiles-" + Guid.NewGuid().ToString("N")))
    {
        SaveFolder = saveFolder;
    }

    public static string Row(int song) => "MenuCanvas/MusicTab/Content/ListEntry(Clone)[" + song + "]";

    public static Cube[] Tiles() => Engine.Objects.Where(o => o.activeInHierarchy && o.tag == "pianotile")
        .Select(o => o.GetComponent<Cube>()).OrderBy(c => c.t.position.y).ToArray();

    public static Vector3 PixelOf(Cube cube) => Camera.main.WorldToScreenPoint(cube.t.position);

    public void TapTile(Cube cube, float seconds = 0)
    {
        Vector3 p = PixelOf(cube);
        Hold(p.x, p.y, seconds);
    }

    /// <summary>Whether the background plane moves or turns within that time.</summary>
    public static bool BackgroundMoves(float seconds)
    {
        Transform plane = Find("Background/Plane").transform;
        Vector3 position = plane.position;
        Quaternion rotation = plane.rotation;
        for (int frame = 0; frame < seconds * 60; frame++, Engine.Step())
            if (plane.position.x != position.x || plane.position.y != position.y || plane.rotation.z != rotation.z) return true;
        return false;
    }

    /// <summary>Opens the song and taps its start tile.</summary>
    public void StartSong(int song)
    {
        Assert.True(Click(Row(song) + "/Button"));
        TapTile(Tiles().First(c => c.ID == -1));
    }

    /// <summary>Taps each tile to play as it comes into the lower half; stops when the round ends or until holds.</summary>
    public void PlayThrough(float maxSeconds = 120, Func<bool> until = null)
    {
        for (int frame = 0; frame < maxSeconds * 60 && GameController.Instance.movementController.playing && until?.Invoke() != true; frame++)
        {
            Cube next = Tiles().FirstOrDefault(c => c.ID >= 0 && !c.wasClicked && c.getRenderer().material.name != "TransparentMat"
                && PixelOf(c).y < Screen.height / 2 && PixelOf(c).y > 0);
            if (next != null) TapTile(next, next.isHold ? 0.5f : 0); else Engine.Step();
        }
    }
}
