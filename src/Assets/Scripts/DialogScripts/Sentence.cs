/*
 * Serializable dialogue line that stores its text, audio id, speaker number, type code, answer
 * options and two index links in private fields Unity serializes through SerializeField. Each
 * field is read and written only through a plain property with no checks.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Sentence
{
    [SerializeField]
    private int _fatherIndex;
    [SerializeField]
    private int _childIndex;
    [SerializeField]
    private int _type;
    [SerializeField]
    private string _text;
    [SerializeField]
    private int _audioId;
    [SerializeField]
    private int _talkingPerson;
    [SerializeField]
    private List<Option> _options;

    public string Text
    {
        get
        {
            return _text;
        }
        set
        {
            _text = value;
        }
    }

    public int AudioId
    {
        get
        {
            return _audioId;
        }
        set
        {
            _audioId = value;
        }
    }

    /// <summary>
    /// An int stored as given, with no range check against any list of people.
    /// </summary>
    public int TalkingPerson
    {
        get
        {
            return _talkingPerson;
        }
        set
        {
            _talkingPerson = value;
        }
    }

    public int Type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
        }
    }

    /// <summary>
    /// Hands out the stored list itself, and nothing in this class creates it, so callers may get
    /// null.
    /// </summary>
    public List<Option> Options
    {
        get
        {
            return _options;
        }
        set
        {
            _options = value;
        }
    }

    /// <summary>
    /// FatherIndex and ChildIndex accept any int, including negatives, and nothing here checks them
    /// against a list.
    /// </summary>
    public int FatherIndex
    {
        get
        {
            return _fatherIndex;
        }
        set
        {
            _fatherIndex = value;
        }
    }

    public int ChildIndex
    {
        get
        {
            return _childIndex;
        }
        set
        {
            _childIndex = value;
        }
    }
}
