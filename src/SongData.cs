/*
 * Unity asset that holds the song list, created empty by its constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SongData : ScriptableObject
{
    public List<Song> songsList;    

    public SongData()
    {
        this.songsList = new List<Song>();
    }
}
