/*
 * Plain data classes for saved progress, nested as a tree: SavedData holds tutors and players,
 * each player holds games, and each game holds sessions, coins, the reached difficulty, an avatar
 * and lists of unlocked and bought element ids. No constructor creates the List properties, so
 * they stay null until assigned. Only Avatar and AvatarElement set defaults.
 */
using System.Collections.Generic;
using UnityEngine;

public class SavedData
{
    public List<Tutor> Tutors { get; set; }
    public List<Player> Players { get; set; }
}

public class Tutor
{
    public string Id { get; set;  }
    public string Name { get; set; }
}

public class Player
{
    public string Id { get; set;  }
    public string Name { get; set; }
    public int Age { get; set; }
    /// <summary>
    /// Games, like every List property in these classes, has no initializer and is null until set.
    /// </summary>
    public List<Game> Games { get; set; }
}

public class Game
{
    public int Id { get; set; }
    public List<Session> Sessions { get; set; }
    public int Coins { get; set; }
    public string DifficultyReached { get; set; }
    public Avatar Avatar { get; set; }
    public List<int> UnlockedElements { get; set; }
    public List<int> BoughtElements { get; set; }
}

public class Session
{
    public int Id { get; set; }
    public string Date { get; set; }
    public string Time { get; set; }
    public string Difficulty { get; set; }
    public int Duration { get; set; }
}

public class Avatar
{
    /// <summary>
    /// Fills all six slots with a new AvatarElement, so reading Hair.Id on a fresh Avatar gives -1
    /// instead of failing on a null slot.
    /// </summary>
    public Avatar()
    {
        Model = new AvatarElement();
        Hair = new AvatarElement();
        Head = new AvatarElement();
        Torso = new AvatarElement();
        Legs = new AvatarElement();
        Feet = new AvatarElement();
    }

    public AvatarElement Model { get; set; }
    public AvatarElement Hair { get; set; }
    public AvatarElement Head { get; set; }
    public AvatarElement Torso { get; set; }
    public AvatarElement Legs { get; set; }
    public AvatarElement Feet { get; set; }
}
public class AvatarElement
{
    /// <summary>
    /// Defaults are Id -1 and an empty name, so an element read before assignment never yields
    /// null.
    /// </summary>
    public AvatarElement()
    {
        Id = -1;
        Name = string.Empty;
    }

    public int Id { get; set; }
    public string Name { get; set; }
}
