using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of notes
/// </summary>
[System.Serializable]
public class NoteGroup
{
    /// <summary>
    /// Every constructor except NoteGroup(false) leaves at least one note in the list.
    /// </summary>
    public List<Note> noteList = new List<Note>();
    public bool isGroup = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="NoteGroup"/> class
    /// with an empty note list 
    /// </summary>
    public NoteGroup()
    {
        // Starts with one rest note, not an empty list.
        this.noteList.Add(new Note());
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NoteGroup"/> class
    /// with the provided note list
    /// </summary>    
    /// <param name="note"></param>
    public NoteGroup(Note note)
    {
        this.noteList.Add(note);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NoteGroup"/> class
    /// by indicating wheter o create it with an empty note list or not
    /// </summary>
    /// <param name="initListWithEmptyNote">
    /// True to init the list with an empty note, False to create the list and leave it empty
    /// </param>
    public NoteGroup(bool initListWithEmptyNote)
    {
        // Passing false gives a truly empty list that callers must fill.
        if (initListWithEmptyNote)
        {
            this.noteList.Add(new Note());
        }
    }
}
