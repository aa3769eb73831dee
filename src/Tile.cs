using UnityEngine;

/// <summary>
/// One tile row of the play field; MovementController clones, moves and destroys it.
/// </summary>
public class Tile : MonoBehaviour
{
    /// <summary>
    /// The Cube on the tile's child object.
    /// </summary>
    public Cube quad;
}
