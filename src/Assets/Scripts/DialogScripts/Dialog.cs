/*
 * Serializable dialogue whose private fields Unity stores through SerializeField, holding its
 * sentences and participant GameObjects. _dialogueIndex is stored but no property exposes it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Dialogue
{
    [SerializeField]
    private List<Sentence> _sentences;
    [SerializeField]
    private List<GameObject> _people;
    [SerializeField]
    private int _dialogueIndex;

    /// <summary>
    /// Returns and replaces the stored list itself, so edits made through it change the dialogue's
    /// data.
    /// </summary>
    public List<Sentence> Setences
    {
        get
        {
            return _sentences;
        }
        set
        {
            _sentences = value;
        }
    }

    public List<GameObject> People
    {
        get
        {
            return _people;
        }
        set
        {
            _people = value;
        }
    }
}
