using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a single tile row and it's length
/// The type defines some special properties
/// </summary>
[System.Serializable]
public class TileRow
{
    /// <summary>
    /// The type of the tile row
    /// The types mean the following:
    /// 
    /// STANDARD:       A standard tile which is played automatically
    /// DOUBLE:         A tile which needs to be double-clicked by the player to get score
    /// MULTITAP:       A tile which consists of note groups, each tap will count as a point, note by next note
    /// MULTITAP_EMPTY: A tile, same as multitap, but with no tap marker on  it
    /// HOLD:           A tile which needs to be hold longer than one click
    /// HOLD_END:       End of the hold
    /// START:          A start tile before song
    /// INFO:           A info tile, like a dragon
    /// EMPTY:          A tile with no notes, a free space you can touch
    /// KEY:            A tile with key you can touch                            
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// Values are stored by position in serialized songs, so keep this order.
        /// </summary>
        STANDARD, DOUBLE, MULTITAP, MULTITAP_EMPTY, HOLD, HOLD_END,
        START, INFO, EMPTY, KEY
    };

    public Type type;
    public List<NoteGroup> noteGroupList = new List<NoteGroup>();
    public int length = 1;    

    /// <summary>
    /// Keeps the caller's list instead of copying it.
    /// </summary>
    public TileRow(Type type, List<NoteGroup> noteGroupList)
    {
        this.type = type;
        this.noteGroupList = noteGroupList;
    }

    public TileRow()
    {
        this.type = Type.STANDARD;
    }
    
    
}
