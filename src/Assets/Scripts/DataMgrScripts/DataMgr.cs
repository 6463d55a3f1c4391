using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;

/// <summary>
/// Reads and writes SavedData.xml in persistentDataPath. Each write loads the whole file, edits it
/// and saves it again; Data changes only through load.
/// </summary>
public class DataMgr : MonoBehaviour
{
    public static DataMgr Instance;

    public SavedData Data { get; set; }

    private void Awake()
    {
        // Unlike CustomizationMgr, the first instance stays and later ones destroy themselves.
        if (null == Instance)
        {
            DontDestroyOnLoad(this.gameObject);
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            // Returning keeps a destroyed duplicate from touching the save file.
            return;
        }

        // The default file is copied only when none exists, so existing saves are never
        // overwritten here.
        if (!File.Exists(Application.persistentDataPath + "\\SavedData.xml"))
        {
            createSaveData();
        }
    }

    public void load()
    {
        // Data stays null until this runs, and it is replaced wholesale on every call.
        loadXMLData();
    }

    public void AddNewPlayerXML(Player jugador)
    {
        XmlDocument doc = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched while parsing.
        doc.XmlResolver = null;
        doc.Load(Application.persistentDataPath + "\\SavedData.xml");

        XmlNode Save = doc.DocumentElement;
        // Needs a Players element directly under the root; otherwise Players is null.
        XmlNode Players = Save.SelectSingleNode("Players");

        XmlNode player = doc.CreateElement("Player");

        XmlAttribute att = doc.CreateAttribute("id");
        // Ids are not checked for duplicates here.
        att.Value = jugador.Id;
        player.Attributes.Append(att);

        att = doc.CreateAttribute("name");
        att.Value = jugador.Name;
        player.Attributes.Append(att);

        att = doc.CreateAttribute("age");
        att.Value = jugador.Age.ToString();
        player.Attributes.Append(att);

        // Data is not updated; call load to see the new player.
        Players.AppendChild(player);
        doc.Save(Application.persistentDataPath + "\\SavedData.xml");
    }

    public int AddNewGameXML()
    {
        int newGameId = 0;
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(Application.persistentDataPath + "\\SavedData.xml");

        XmlNode Save = doc.DocumentElement;
        XmlElement Players = (XmlElement)Save.SelectSingleNode("Players");
        XmlNodeList listaPlayer = Players.GetElementsByTagName("Player");
        XmlNode player = null;
        // The last player whose id matches wins. With no match, player stays null and the next
        // step throws.
        foreach (XmlElement auxPlayer in listaPlayer)
        {
            if (auxPlayer.GetAttributeNode("id").Value == GameMgr.Instance.CurrentPlayer.Id)
            {
                player = auxPlayer;
            }
        }

        XmlNode game = doc.CreateElement("Game");
        XmlNode games = player.SelectSingleNode("Games");
        // A player without a Games element gets one created, and a first game with id 0.
        if (null == games)
        {
            games = doc.CreateElement("Games");
            player.AppendChild(games);
            XmlAttribute att = doc.CreateAttribute("id");
            att.Value = "0";
            game.Attributes.Append(att);
        }
        else
        {
            // Otherwise the id is one more than the largest present: ids 0, 2 and 5 give 6. An
            // empty Games element gives 1, since the start value 0 is incremented. Every child
            // must be an element with a numeric id.
            foreach (XmlElement auxGame in games)
            {
                if (int.Parse(auxGame.GetAttributeNode("id").Value) > newGameId)
                {
                    newGameId = int.Parse(auxGame.GetAttributeNode("id").Value);
                }
            }
            newGameId++;
            XmlAttribute att = doc.CreateAttribute("id");
            att.Value = newGameId.ToString();
            game.Attributes.Append(att);
        }

        XmlNode sessions = doc.CreateElement("Sessions");
        game.AppendChild(sessions);

        XmlNode coins = doc.CreateElement("Coins");
        // Coins and DifficultyReached get text because loadXMLData reads their FirstChild, which
        // an empty element would lack.
        coins.InnerText = "0";
        game.AppendChild(coins);

        XmlNode difficultyReached = doc.CreateElement("DifficultyReached");
        difficultyReached.InnerText = "None";
        game.AppendChild(difficultyReached);

        XmlNode avatar = doc.CreateElement("Avatar");

        XmlNode model = doc.CreateElement("Model");
        XmlAttribute att1 = doc.CreateAttribute("id");
        // Avatar ids and names come from CustomizationMgr's current selection, so it must exist
        // and its ids must be in range at this point.
        att1.Value = CustomizationMgr.Instance.CurrentModelId.ToString();
        model.Attributes.Append(att1);
        att1 = doc.CreateAttribute("name");
        att1.Value = CustomizationMgr.Instance.Models[CustomizationMgr.Instance.CurrentModelId].ModelBody.name;
        model.Attributes.Append(att1);
        avatar.AppendChild(model);

        XmlNode hair = doc.CreateElement("Hair");
        att1 = doc.CreateAttribute("id");
        att1.Value = CustomizationMgr.Instance.CurrentHairId.ToString();
        hair.Attributes.Append(att1);
        att1 = doc.CreateAttribute("name");
        att1.Value = CustomizationMgr.Instance.Models[CustomizationMgr.Instance.CurrentModelId].HairElements[CustomizationMgr.Instance.CurrentHairId].name;
        hair.Attributes.Append(att1);
        avatar.AppendChild(hair);

        XmlNode head = doc.CreateElement("Head");
        att1 = doc.CreateAttribute("id");
        att1.Value = CustomizationMgr.Instance.CurrentHeadId.ToString();
        head.Attributes.Append(att1);
        att1 = doc.CreateAttribute("name");
        att1.Value = CustomizationMgr.Instance.Models[CustomizationMgr.Instance.CurrentModelId].HeadElements[CustomizationMgr.Instance.CurrentHeadId].name;
        head.Attributes.Append(att1);
        avatar.AppendChild(head);

        XmlNode torso = doc.CreateElement("Torso");
        att1 = doc.CreateAttribute("id");
        att1.Value = CustomizationMgr.Instance.CurrentTorsoId.ToString();
        torso.Attributes.Append(att1);
        att1 = doc.CreateAttribute("name");
        att1.Value = CustomizationMgr.Instance.Models[CustomizationMgr.Instance.CurrentModelId].TorsoElements[CustomizationMgr.Instance.CurrentTorsoId].name;
        torso.Attributes.Append(att1);
        avatar.AppendChild(torso);

        XmlNode legs = doc.CreateElement("Legs");
        att1 = doc.CreateAttribute("id");
        att1.Value = CustomizationMgr.Instance.CurrentLegsId.ToString();
        legs.Attributes.Append(att1);
        att1 = doc.CreateAttribute("name");
        att1.Value = CustomizationMgr.Instance.Models[CustomizationMgr.Instance.CurrentModelId].LegsElements[CustomizationMgr.Instance.CurrentLegsId].name;
        legs.Attributes.Append(att1);
        avatar.AppendChild(legs);

        XmlNode feet = doc.CreateElement("Feet");
        att1 = doc.CreateAttribute("id");
        att1.Value = CustomizationMgr.Instance.CurrentFeetId.ToString();
        feet.Attributes.Append(att1);
        att1 = doc.CreateAttribute("name");
        att1.Value = CustomizationMgr.Instance.Models[CustomizationMgr.Instance.CurrentModelId].FeetElements[CustomizationMgr.Instance.CurrentFeetId].name;
        feet.Attributes.Append(att1);
        avatar.AppendChild(feet);

        game.AppendChild(avatar);

        XmlNode unlockedElements = doc.CreateElement("UnlockedElements");
        game.AppendChild(unlockedElements);

        XmlNode boughtElements = doc.CreateElement("BoughtElements");
        game.AppendChild(boughtElements);

        games.AppendChild(game);

        doc.Save(Application.persistentDataPath + "\\SavedData.xml");

        // The id returned is the one written to the file.
        return newGameId;
    }

    private void createSaveData()
    {
        // The default must be a TextAsset under Resources/Saved_Data; otherwise defaultFile is
        // null. Parsing before saving means an unreadable default fails here instead of being
        // copied.
        var defaultFile = Resources.Load("Saved_Data/SavedData") as TextAsset;
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(defaultFile.text);
        doc.Save(Application.persistentDataPath + "\\SavedData.xml");
    }

    private void loadXMLData()
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(Application.persistentDataPath + "\\SavedData.xml");

        // Needs an element named SaveData; the first one found is used.
        XmlElement elemento = (XmlElement)doc.GetElementsByTagName("SaveData")[0];

        Data = new SavedData();

        XmlNodeList tutorList = elemento.GetElementsByTagName("Tutor");
        Data.Tutors = new List<Tutor>();
        // Tutors are only read; nothing in this class writes them.
        foreach (XmlElement auxElement in tutorList)
        {
            Tutor tutor = new Tutor();
            tutor.Id = auxElement.GetAttributeNode("id").Value;
            tutor.Name = auxElement.GetAttributeNode("name").Value;
            Data.Tutors.Add(tutor);
        }

        // GetElementsByTagName searches all depths, so Player elements are found wherever they sit
        // below SaveData.
        XmlNodeList playersList = elemento.GetElementsByTagName("Player");
        Data.Players = new List<Player>();
        foreach (XmlElement auxElement in playersList)
        {
            Player player = new Player();
            player.Id = auxElement.GetAttributeNode("id").Value;
            player.Name = auxElement.GetAttributeNode("name").Value;
            player.Age = int.Parse(auxElement.GetAttributeNode("age").Value);

            // Game and Session are likewise found at any depth under their parent, not only inside
            // Games or Sessions.
            XmlNodeList gamesList = auxElement.GetElementsByTagName("Game");
            player.Games = new List<Game>();
            foreach (XmlElement gameElement in gamesList)
            {
                Game game = new Game();
                game.Id = int.Parse(gameElement.GetAttributeNode("id").Value);
                // int.Parse throws on a missing or non-numeric value, so one bad entry aborts the
                // load and Data then holds only what was read before it.
                game.Coins = int.Parse(gameElement.GetElementsByTagName("Coins")[0].FirstChild.Value);
                game.DifficultyReached = gameElement.GetElementsByTagName("DifficultyReached")[0].FirstChild.Value;
                XmlNodeList sessionsList = gameElement.GetElementsByTagName("Session");
                game.Sessions = new List<Session>();
                foreach (XmlElement sessionElement in sessionsList)
                {
                    Session session = new Session();
                    session.Id = int.Parse(sessionElement.GetAttributeNode("id").Value);
                    session.Date = sessionElement.GetElementsByTagName("Date")[0].FirstChild.Value;
                    session.Time = sessionElement.GetElementsByTagName("Time")[0].FirstChild.Value;
                    session.Difficulty = sessionElement.GetElementsByTagName("Difficulty")[0].FirstChild.Value;
                    session.Duration = int.Parse(sessionElement.GetElementsByTagName("Duration")[0].FirstChild.Value);
                    game.Sessions.Add(session);
                }

                // Only the first Avatar and the first element of each slot are read. Lookups go by
                // tag name, so their order in the file does not matter.
                XmlElement avatarElement = (XmlElement)gameElement.GetElementsByTagName("Avatar")[0];
                game.Avatar = new Avatar();
                XmlElement modelElement = (XmlElement)avatarElement.GetElementsByTagName("Model")[0];
                game.Avatar.Model.Id = int.Parse(modelElement.GetAttributeNode("id").Value);
                game.Avatar.Model.Name = modelElement.GetAttributeNode("name").Value;
                XmlElement hairElement = (XmlElement)avatarElement.GetElementsByTagName("Hair")[0];
                game.Avatar.Hair.Id = int.Parse(hairElement.GetAttributeNode("id").Value);
                game.Avatar.Hair.Name = hairElement.GetAttributeNode("name").Value;
                XmlElement headElement = (XmlElement)avatarElement.GetElementsByTagName("Head")[0];
                game.Avatar.Head.Id = int.Parse(headElement.GetAttributeNode("id").Value);
                game.Avatar.Head.Name = headElement.GetAttributeNode("name").Value;
                XmlElement torsoElement = (XmlElement)avatarElement.GetElementsByTagName("Torso")[0];
                game.Avatar.Torso.Id = int.Parse(torsoElement.GetAttributeNode("id").Value);
                game.Avatar.Torso.Name = torsoElement.GetAttributeNode("name").Value;
                XmlElement legsElement = (XmlElement)avatarElement.GetElementsByTagName("Legs")[0];
                game.Avatar.Legs.Id = int.Parse(legsElement.GetAttributeNode("id").Value);
                game.Avatar.Legs.Name = legsElement.GetAttributeNode("name").Value;
                XmlElement feetElement = (XmlElement)avatarElement.GetElementsByTagName("Feet")[0];
                game.Avatar.Feet.Id = int.Parse(feetElement.GetAttributeNode("id").Value);
                game.Avatar.Feet.Name = feetElement.GetAttributeNode("name").Value;

                XmlNodeList unlockedElementsList = gameElement.GetElementsByTagName("UnlockedElement");
                game.UnlockedElements = new List<int>();
                foreach (XmlElement unlockedElement in unlockedElementsList)
                {
                    game.UnlockedElements.Add(int.Parse(unlockedElement.FirstChild.Value));
                }

                XmlNodeList boughtElementsList = gameElement.GetElementsByTagName("BoughtElement");
                game.BoughtElements = new List<int>();
                foreach (XmlElement boughtElement in boughtElementsList)
                {
                    game.BoughtElements.Add(int.Parse(boughtElement.FirstChild.Value));
                }

                player.Games.Add(game);
            }
            Data.Players.Add(player);
        }
    }
}
