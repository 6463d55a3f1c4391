/*
 * Drives each minigame with scripted engine input and simulated time from EngineHost, then checks
 * the UI objects the game was given. Jigsaw, PassGame and Keypad build those objects and store
 * them in the fixture's fields. They hand the objects to the component by serialized field name,
 * and the tests read the same fields afterwards to see what the game did. Jigsaw pieces move only
 * through DragPiece, which presses, moves and releases the mouse over three frames. The password
 * tests step time with RunSeconds to get through the reveal and hide phases before typing. xUnit
 * builds a new fixture for each test, so these fields never carry over between tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The minigames (jigsaw, drag-and-drop puzzle, password games, snack machine, shuffle bag) as their canvases run them.
public class MinigameTests : GameTest
{
    /// <summary>
    /// Set by Jigsaw or PassGame, depending on the test. Tests click these buttons and read their
    /// activeSelf to see what the game shows or hides.
    /// </summary>
    GameObject _left, _right, _start, _help, _holder, _wrong;
    /// <summary>
    /// _success is filled by both Jigsaw and Keypad. Each test reads the one its own builder
    /// created.
    /// </summary>
    Text _success, _display, _typed, _status;
    Button _see, _key;
    Image _circle;
    /// <summary>
    /// Assigned only by Keypad. The keypad tests read its private fields through Get.
    /// </summary>
    PasswordTimer _timer;

    /// <summary>
    /// The RectTransform is added at creation, so the Text sits in UI space like the game's own
    /// labels.
    /// </summary>
    static Text Label(string name = "Text") { return new GameObject(name, typeof(RectTransform)).AddComponent<Text>(); }

    /// <summary>
    /// Canvas-space position. The jigsaw tests compare it with slot coordinates such as (200,100).
    /// </summary>
    static Vector2 Anchored(GameObject go) { return ((RectTransform)go.transform).anchoredPosition; }

    /// <summary>
    /// The tests read this colour as the placement signal: green once a piece sits on its slot,
    /// white otherwise.
    /// </summary>
    static Color Colour(GameObject piece) { return piece.transform.GetChild(0).GetComponent<Image>().color; }

    /// <summary>
    /// Builds an orthographic camera sized 360 (half the 720 canvas height) at the origin, so world
    /// units line up with canvas units around the centre. The two pieces start at (200,100) and
    /// (400,-100), and these are the spots the tests later expect them to snap back to.
    /// </summary>
    MinigamePuzzle Jigsaw(bool rotation, out GameObject[] pieces)
    {
        Camera cam = new GameObject("Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.orthographic = true;
        cam.orthographicSize = 360f;
        cam.transform.position = new Vector3(0, 0, -10);
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1280, 720);
        pieces = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            pieces[i] = new GameObject("Piece" + i, typeof(RectTransform));
            // Piece i starts at (200 + 200i, 100 - 200i). That puts piece 0 at (200,100) and piece
            // 1 at (400,-100), the slots the tests treat as solved.
            pieces[i].transform.SetParent(canvas.transform, false);
            ((RectTransform)pieces[i].transform).anchoredPosition = new Vector2(200 + 200 * i, 100 - 200 * i);
            pieces[i].AddComponent<MinigamePuzzlePiece>();
            // Child adds the sub-object whose Image colour is read by Colour.
            Child(pieces[i], "Image").AddComponent<Image>();
        }
        _left = new GameObject("Left", typeof(Button));
        _right = new GameObject("Right", typeof(Button));
        _start = new GameObject("Start", typeof(Button));
        // Help starts hidden. JigsawRotationDifficultyHelpAndExit shows that no piece gets
        // selected while it is active.
        _help = new GameObject("Help");
        _help.SetActive(false);
        _success = Label("Success");
        // Field names are passed exactly as the component spells them, because they are matched by
        // name.
        MinigamePuzzle game = Build<MinigamePuzzle>("Jigsaw", "_rotationAvaiable", rotation, "_rotateLeftButton", _left,
            "_rotateRightButton", _right, "_StartButton", _start, "_TextSuccess", _success, "_panelHelp", _help);
        game.transform.SetParent(canvas.transform, false);
        return game;
    }

    /// <summary>
    /// Converts the piece's world position to screen position by adding half the canvas size
    /// (640,360), since the camera is centred on the origin. Frame one presses the button, frame
    /// two sends the move as mouse axes, and frame three clears the axes and releases.
    /// </summary>
    static void DragPiece(GameObject piece, Vector2 to)
    {
        Vector3 at = piece.transform.position;
        // For example, a piece at world (200,100) is pressed at screen (840,460).
        EngineHost.SetMousePosition(new Vector3(at.x + 640, at.y + 360, 0));
        EngineHost.SetMouseButton(0, true);
        EngineHost.RunFrame();
        // Each axis carries the delta divided by 1.5. Going from (400,-100) to (395,-95) sends
        // about -3.33 and 3.33.
        EngineHost.SetAxis("Mouse X", (to.x - at.x) / 1.5f);
        EngineHost.SetAxis("Mouse Y", (to.y - at.y) / 1.5f);
        EngineHost.RunFrame();
        EngineHost.SetAxis("Mouse X", 0);
        EngineHost.SetAxis("Mouse Y", 0);
        EngineHost.SetMouseButton(0, false);
        EngineHost.RunFrame();
    }

    [Fact]
    public void JigsawScattersPiecesAndPlacesThemByDragging()
    {
        GameObject[] p;
        Jigsaw(false, out p);
        EngineHost.RunFrame();
        // The four scatter cells in the left half of the canvas. After the first frame each piece
        // must sit in one of them, and no two in the same cell.
        Vector2[] cells = { new Vector2(-480, 180), new Vector2(-160, 180), new Vector2(-480, -180), new Vector2(-160, -180) };
        Assert.Contains(Anchored(p[0]), cells);
        Assert.Contains(Anchored(p[1]), cells);
        Assert.NotEqual(Anchored(p[0]), Anchored(p[1]));
        // The success text and the start button stay hidden until every piece is home.
        Assert.False(_success.gameObject.activeSelf || _start.activeSelf);
        // Dropping piece 1 where it lies turns only that piece green. With rotation off, selecting
        // it does not bring up the rotate buttons.
        DragPiece(p[1], Anchored(p[1]));
        Assert.Equal(Color.green, Colour(p[1]));
        Assert.Equal(Color.white, Colour(p[0]));
        Assert.False(_left.activeSelf || _right.activeSelf);
        // A drop exactly on the slot keeps piece 0 there. Success stays hidden because piece 1 is
        // still away from its slot.
        DragPiece(p[0], new Vector2(200, 100));
        Assert.True(Anchored(p[0]) == new Vector2(200, 100));
        Assert.False(_success.gameObject.activeSelf);
        Vector2 shuffled = Anchored(p[1]);
        // (400,-80) is 20 units from the slot, and the piece goes back to its scattered cell.
        // (395,-95), about 7 units off, snaps to (400,-100) and completes the puzzle.
        DragPiece(p[1], new Vector2(400, -80));
        Assert.True(Anchored(p[1]) == shuffled);
        DragPiece(p[1], new Vector2(395, -95));
        Assert.True(Anchored(p[1]) == new Vector2(400, -100));
        Assert.True(_success.gameObject.activeSelf && _start.activeSelf);
        NoErrors();
    }

    [Fact]
    public void JigsawRotationDifficultyHelpAndExit()
    {
        GameObject[] p;
        MinigamePuzzle game = Jigsaw(true, out p);
        EngineHost.RunFrame();
        // With rotation enabled, the first frame leaves piece 0 turned to 90 degrees.
        Assert.Equal(90f, Mathf.Round(p[0].transform.eulerAngles.z));
        _help.SetActive(true);
        DragPiece(p[0], Anchored(p[0]));
        Assert.Null(game.SelectedPiece);
        _help.SetActive(false);
        DragPiece(p[0], Anchored(p[0]));
        // Selecting a piece with rotation on shows both rotate buttons.
        Assert.True(_left.activeSelf && _right.activeSelf);
        Vector2 shuffled = Anchored(p[0]);
        // Only about 7 units off, yet the piece returns to its cell because it is still turned 90
        // degrees.
        DragPiece(p[0], new Vector2(205, 95));
        Assert.True(Anchored(p[0]) == shuffled);
        // After one right turn and SetEasyDifficult(false), a drop at (240,120), about 45 units
        // from (200,100), still snaps to the slot.
        _right.GetComponent<Button>().onClick.Invoke();
        game.SetEasyDifficult(false);
        DragPiece(p[0], new Vector2(240, 120));
        Assert.True(Anchored(p[0]) == new Vector2(200, 100));
        // With SetEasyDifficult(true) set again, selecting piece 1 leaves the left rotate button
        // hidden.
        game.SetEasyDifficult(true);
        DragPiece(p[1], Anchored(p[1]));
        Assert.False(_left.activeSelf);
        game.ExitGame();
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void JigsawTiltedPieceTurnedBackSnaps()
    {
        GameObject[] p;
        Jigsaw(true, out p);
        // The angle is set before the first frame runs.
        p[0].transform.rotation = Quaternion.Euler(0, 0, 21);
        EngineHost.RunFrame();
        DragPiece(p[0], Anchored(p[0]));
        // Clicks right until the angle reads 21 again, at most four quarter-turns. The drop that
        // follows snaps, so the angle the piece had before start counts as correct.
        for (int i = 0; i < 4 && Mathf.Round(p[0].transform.eulerAngles.z) != 21; i++) _right.GetComponent<Button>().onClick.Invoke();
        DragPiece(p[0], new Vector2(200, 100));
        Assert.True(Anchored(p[0]) == new Vector2(200, 100));
    }

    [Fact]
    public void PuzzlePiecesSnapToTheirPlacesAndTheLastClosesIt()
    {
        // Piece i starts at (100 + 200i, 100), which is its slot. Anchor i sits at (600 + 200i,
        // 500) and is a scatter spot.
        List<GameObject> pieces = new List<GameObject>(), anchors = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            pieces.Add(new GameObject("Piece" + i));
            pieces[i].transform.position = new Vector3(100 + 200 * i, 100, 0);
            anchors.Add(new GameObject("Anchor" + i));
            anchors[i].transform.position = new Vector3(600 + 200 * i, 500, 0);
        }
        Text score = Label("Score");
        // A margin of 20 sets how close a release must be for the piece to snap.
        Puzzle puzzle = Build<Puzzle>("Puzzle", "_piecesList", pieces, "_shuffledPiecesAnchorList", anchors, "_scoreText", score, "_errorMargin", 20f);
        EngineHost.RunFrame();
        Assert.Equal("0 / 2", score.text);
        // On start the pieces move onto the anchors, so the sorted x values of both lists match.
        Assert.Equal(anchors.Select(a => a.transform.position.x).OrderBy(x => x), pieces.Select(p => p.transform.position.x).OrderBy(x => x));
        Vector3 start = pieces[0].transform.position;
        // Dragging follows the mouse. Releasing far from the slot sends the piece back to where it
        // was pressed, and the score does not change.
        puzzle.Press(pieces[0]);
        EngineHost.SetMousePosition(new Vector3(50, 50, 0));
        puzzle.Drag(pieces[0]);
        Assert.Equal(new Vector3(50, 50, 0), pieces[0].transform.position);
        puzzle.Release(pieces[0]);
        Assert.Equal(start, pieces[0].transform.position);
        Assert.Equal("0 / 2", score.text);
        puzzle.Press(pieces[0]);
        // (110,90) is about 14.1 units from (100,100), inside the 20 margin. The piece snaps onto
        // its slot and the score becomes 1 / 2.
        EngineHost.SetMousePosition(new Vector3(110, 90, 0));
        puzzle.Drag(pieces[0]);
        puzzle.Release(pieces[0]);
        Assert.Equal(new Vector3(100, 100, 0), pieces[0].transform.position);
        Assert.Equal("1 / 2", score.text);
        // Pressing and releasing a piece already placed does not count it twice.
        puzzle.Press(pieces[0]);
        puzzle.Release(pieces[0]);
        Assert.Equal("1 / 2", score.text);
        // Releasing piece 1 exactly on its slot at (300,100) completes the puzzle: the score reads
        // 2 / 2 and the puzzle object is deactivated.
        puzzle.Press(pieces[1]);
        EngineHost.SetMousePosition(new Vector3(300, 100, 0));
        puzzle.Drag(pieces[1]);
        puzzle.Release(pieces[1]);
        Assert.Equal("2 / 2", score.text);
        Assert.False(puzzle.gameObject.activeSelf);
    }

    /// <summary>
    /// All parts start inactive, so StartMiniGame has to show them. The password holder starts at x
    /// = -1080.
    /// </summary>
    Pass PassGame()
    {
        Pass game = Build<Pass>("Pass");
        Text passText = Label("PassText");
        _display = Label("Display");
        // The holder's resting x of -1080 is where the tests expect it to return after the reveal.
        _holder = new GameObject("Holder", typeof(RectTransform));
        ((RectTransform)_holder.transform).anchoredPosition = new Vector2(-1080, 0);
        passText.transform.SetParent(_holder.transform, false);
        _see = new GameObject("See", typeof(Button)).GetComponent<Button>();
        _key = new GameObject("Key1", typeof(Button)).GetComponent<Button>();
        _circle = new GameObject("Circle", typeof(Image)).GetComponent<Image>();
        foreach (Component c in new Component[] { _display, _holder.transform, _see, _circle, _key })
        {
            c.transform.SetParent(game.transform, false);
            c.gameObject.SetActive(false);
        }
        _wrong = new GameObject("Wrong");
        _wrong.SetActive(false);
        Set(game, "_displayText", _display, "_buttons", new List<Button> { _key }, "_passGeneratorHolder", _holder,
            "_passGeneratorText", passText, "_passGeneratorButton", _see, "_wrongMesagePanel", _wrong, "_timerCircle", _circle);
        return game;
    }

    /// <summary>
    /// The generated password, read from the text inside the holder.
    /// </summary>
    string Password { get { return _holder.GetComponentInChildren<Text>().text; } }

    [Fact]
    public void PassShowsThePasswordForAWhileThenChecksIt()
    {
        Pass game = PassGame();
        game.StartMiniGame();
        Assert.True(_holder.activeSelf && _display.gameObject.activeSelf);
        // The display shows one dash for each of the six digits not yet typed.
        Assert.Equal("------", _display.text);
        Assert.False(_key.interactable);
        // Timeline: the holder slides in during the first seconds, stays at x = 0 while the circle
        // fills, and is back at -1080 or further by about 7 s. The See and number keys stay
        // disabled the whole time.
        game.SeePassword();
        EngineHost.RunSeconds(0.5f);
        string pass = Password;
        Assert.Matches("^[0-9]{6}$", pass);
        Assert.InRange(Anchored(_holder).x, -1079, -1);
        Assert.False(_see.interactable || _key.interactable);
        EngineHost.RunSeconds(3);
        Assert.Equal(0, Anchored(_holder).x);
        Assert.InRange(_circle.fillAmount, 0.3f, 0.7f);
        EngineHost.RunSeconds(3.5f);
        Assert.True(Anchored(_holder).x <= -1080);
        Assert.Equal(0, _circle.fillAmount);
        Assert.True(_see.interactable && _key.interactable);
        // Subtracting '0' turns a digit character into its number. For example, '7' becomes 7.
        game.NumberButtonPressed(pass[0] - '0');
        Assert.Equal(pass[0] + "-----", _display.text);
        // DeleteNumber removes only the last digit typed, here the 9.
        game.NumberButtonPressed(9);
        game.DeleteNumber();
        Assert.Equal(pass[0] + "-----", _display.text);
        foreach (char c in pass.Substring(1)) game.NumberButtonPressed(c - '0');
        Assert.Equal(pass, _display.text);
        // A correct check hides both the holder and the display.
        game.CheckIfRight();
        Assert.False(_holder.activeSelf || _display.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void PassWrongNumberShowsThePanelAndANewPassword()
    {
        Pass game = PassGame();
        game.StartMiniGame();
        game.SeePassword();
        EngineHost.RunSeconds(7);
        string pass = Password;
        // (d + 1) % 10 always gives a different digit (9 becomes 0), so the one-digit entry is
        // wrong.
        game.NumberButtonPressed((pass[0] - '0' + 1) % 10);
        game.CheckIfRight();
        Assert.True(_wrong.activeSelf);
        // The wrong panel resets the display and disables the keys and See until WrongMassageAcept
        // is called.
        Assert.Equal("------", _display.text);
        Assert.False(_key.interactable || _see.interactable);
        game.WrongMassageAcept();
        EngineHost.RunFrame();
        Assert.False(_wrong.activeSelf);
        // After the panel is accepted, a new password is generated.
        Assert.NotEqual(pass, Password);
    }

    /// <summary>
    /// Four digits with a 3 s show time. The frame runs so the components start before the test
    /// uses them.
    /// </summary>
    MinigamePasword Keypad()
    {
        _timer = Build<PasswordTimer>("Timer", "_ImageTimer", new GameObject("Fill").AddComponent<Image>(), "_PasswordText", Label());
        _typed = Label();
        _status = Label();
        _success = Label();
        MinigamePasword game = Build<MinigamePasword>("Keypad", "_passwordDigits", 4, "_TimeToShowPassword", 3f,
            "_passwordTextReference", _typed, "_StatusTextReference", _status, "_SucessTextReference", _success, "_passwordTimer", _timer);
        EngineHost.RunFrame();
        return game;
    }

    /// <summary>
    /// Presses each digit of the string in order.
    /// </summary>
    static void Type(MinigamePasword game, string digits) { foreach (char c in digits) game.DigitPressed(c - '0'); }

    [Fact]
    public void PasswordTimerShowsTheDigitsThenTheKeysCheckThem()
    {
        MinigamePasword game = Keypad();
        game.StartPuzzle();
        string pass = Get<Text>(_timer, "_PasswordText").text;
        Assert.Matches("^[0-9]{4}$", pass);
        // The timer rests at x = -180. Keys are ignored while the password is showing, so the
        // typed text stays empty.
        Assert.Equal(-180, _timer.transform.position.x);
        Type(game, "1");
        Assert.Equal("", _typed.text);
        EngineHost.RunSeconds(1.1f);
        // At 1.1 s the timer is at x = 0 and the fill is between 0.3 and 0.4. The fill reaches 1
        // by 3.1 s, and the timer is back at -180 by 4.2 s.
        Assert.Equal(0, _timer.transform.position.x, 3);
        Assert.InRange(Get<Image>(_timer, "_ImageTimer").fillAmount, 0.3f, 0.4f);
        EngineHost.RunSeconds(2);
        Assert.Equal(1, Get<Image>(_timer, "_ImageTimer").fillAmount);
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(-180, _timer.transform.position.x, 3);
        Type(game, pass.Substring(0, 3));
        Assert.Equal(pass.Substring(0, 3), _typed.text);
        // The fourth digit completes the entry and triggers the check. A DeleteDigit after success
        // leaves the text unchanged.
        Type(game, pass.Substring(3));
        Assert.Equal("Clave Correcta!!", _success.text);
        game.DeleteDigit();
        Assert.Equal(pass, _typed.text);
        NoErrors();
    }

    [Fact]
    public void PasswordWrongEntryEditingTimeAndDigits()
    {
        MinigamePasword game = Keypad();
        // Both settings are changed before StartPuzzle: five digits, and a show time short enough
        // that the keys work again by 1.1 s.
        game.SetDigits(5);
        game.SetTime(1);
        game.StartPuzzle();
        string pass = Get<Text>(_timer, "_PasswordText").text;
        Assert.Equal(5, pass.Length);
        EngineHost.RunSeconds(1.1f);
        // int + string concatenates. For example, 3 + "1234" gives "31234", so only the first
        // digit is wrong.
        string wrong = (pass[0] - '0' + 1) % 10 + pass.Substring(1);
        Type(game, wrong);
        // The wrong-entry status stays for about 2 s: it is still there at 1.9 s and cleared by
        // 2.1 s.
        Assert.Equal("Clave Incorrecta", _status.text);
        EngineHost.RunSeconds(1.9f);
        Assert.Equal("Clave Incorrecta", _status.text);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("", _status.text);
        // The wrong entry stays in the typed text, so DeleteDigit leaves its first four digits.
        game.DeleteDigit();
        Assert.Equal(wrong.Substring(0, 4), _typed.text);
        game.ClearCurrentUserPassword();
        Assert.Equal("", _typed.text);
        Type(game, pass);
        Assert.Equal("Clave Correcta!!", _success.text);
    }

    [Fact]
    public void SnackMachineLeavesOneFreeCellPerRow()
    {
        List<SnackMachineMg.CellRow> rows = new List<SnackMachineMg.CellRow>();
        // Three rows of four cells each.
        for (int r = 0; r < 3; r++) rows.Add(new SnackMachineMg.CellRow { Cells = Enumerable.Range(0, 4).Select(c => new GameObject("Cell" + r + c)).ToList() });
        SnackMachineMg machine = Build<SnackMachineMg>("Snacks", "_cellMatrix", rows, "_minFreeCellsRatio", 0.5f, "_maxFreeCellsRatio", 0.5f);
        EngineHost.RunFrame();
        // With both ratios at 0.5, the test expects exactly one free cell per row, listed in row
        // order, and _freeCellsToSpawn equal to 3.
        List<GameObject> free = Get<List<GameObject>>(machine, "_freeCellList");
        Assert.Equal(3, free.Count);
        for (int r = 0; r < 3; r++) Assert.Contains(free[r], rows[r].Cells);
        Assert.Equal(3, Get<int>(machine, "_freeCellsToSpawn"));
    }

    [Fact]
    public void ShuffleBagGivesEveryValueBackShuffledThenMinusOne()
    {
        ShuffleBag bag = new ShuffleBag();
        // Ten copies of value 1 and ten of value 2.
        bag.Add(10, 1);
        bag.Add(10, 2);
        bag.Shuffle();
        // Twenty draws return each value exactly ten times, not in insertion order. The
        // twenty-first draw, on an empty bag, returns -1.
        List<int> drawn = Enumerable.Range(0, 20).Select(i => bag.GetData()).ToList();
        Assert.Equal(10, drawn.Count(v => v == 1));
        Assert.Equal(10, drawn.Count(v => v == 2));
        Assert.NotEqual(Enumerable.Repeat(1, 10).Concat(Enumerable.Repeat(2, 10)), drawn);
        Assert.Equal(-1, bag.GetData());
    }
}
