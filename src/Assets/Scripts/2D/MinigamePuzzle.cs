using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Drag-and-snap puzzle on a UI canvas. The solved layout is wherever the pieces sit in the scene
/// when Start runs. Setup records that layout, and only then are the pieces shuffled.
/// </summary>
public class MinigamePuzzle : MonoBehaviour
{
    [SerializeField]
    private bool _rotationAvaiable = true;
    [SerializeField]
    private SHUFFLEPOSITION _shufflePosition;
    [SerializeField]
    private float _snapRadius = 10;
    [SerializeField]
    private float _returnBackRadius = 30;

    [SerializeField]
    private GameObject _rotateLeftButton;
    [SerializeField]
    private GameObject _rotateRightButton;
    [SerializeField]
    private GameObject _StartButton;
    [SerializeField]
    private GameObject _FXGameSuccess;
    [SerializeField]
    private Text _TextSuccess;
    [SerializeField]
    private GameObject _panelHelp;

    private List<GameObject> _lstPuzzlePieces;
    private List<PuzzlePieceData> _lstInitialPiecePositions;
    private GameObject _selectedPiece;
    private Canvas _CanvasReference;
    [SerializeField]
    private Color _selectedPieceColor = Color.green;

    public enum SHUFFLEPOSITION
    {
        LEFTSCREEN,
        RIGHTSCREEN
    }

    //----------

    void Awake ()
    {
	
	}

    // Use this for initialization
    void Start()
    {
        Setup();
        StartPuzzle();
	}
	
    void Update()
    {

	}

    public void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// This only changes fields. ShufflePieces reads _rotationAvaiable, so call this before
    /// StartPuzzle for the rotation choice to take effect. Easy gives a 100-unit snap radius with
    /// no rotation; hard gives 50 with rotation.
    /// </summary>
    public void SetEasyDifficult(bool easy)
    {
        if (easy)
        {
            _rotationAvaiable = false;
            _snapRadius = 100;
        }
        else
        {
            _rotationAvaiable = true;
            _snapRadius = 50;
        }
    }

    /// <summary>
    /// The start button can call this again after a win. Pieces keep their current rotation and get
    /// new random quarter turns on top of it.
    /// </summary>
    public void StartPuzzle()
    {
        _TextSuccess.gameObject.SetActive(false);
        _StartButton.SetActive(false);
        ShufflePieces();
    }

    /// <summary>
    /// Calcula la distancia de la pieza a la posición de origen en el Puzle <para/>
    /// Si la distancia está dentro del radio de snapeo se pone en esa posición y además devuelve la posición de origen
    /// </summary>
    /// <param name="correctPosition"></param>
    /// <param name="Piece"></param>
    /// <returns></returns>
    public float DistanceToCorrectPosition(out Vector2 correctPosition, GameObject Piece)
    {
        // This stays zero unless the piece snaps, so callers should only read it when the return
        // value is 0.
        correctPosition = Vector2.zero;

        foreach (PuzzlePieceData data in _lstInitialPiecePositions)
        {
            if (data.PieceID == Piece.GetInstanceID())
            {
                float distance = Vector2.Distance(data.InitialPosition, Piece.GetComponent<RectTransform>().anchoredPosition);

                if (distance <= _snapRadius) // dentro del radio de snapeo
                {
                    // q and -q describe the same orientation, hence the absolute value. The 0.9999
                    // threshold tolerates float error from Euler conversion and repeated 90-degree
                    // turns.
                    if (Mathf.Abs(Quaternion.Dot(Quaternion.Euler(data.InitialRotation), Piece.transform.rotation)) > 0.9999f) // dentro del radio de snapeo y rotación correcta (misma orientación aunque los ángulos difieran en 360 o en decimales)
                    {
                        correctPosition = data.InitialPosition;
                        return 0;
                    }
                    else  // dentro del radio de snapeo pero rotación incorrecta
                    {
                        return distance;
                    }
                }
                else  // fuera del radio de snapeo
                {
                    return distance;
                }
            }
        }

        // The piece was not present when Setup ran, so it has no recorded target.
        return float.PositiveInfinity;
    }

    public bool HelpOpened()
    {
        if (_panelHelp == null)
            return false;

        return _panelHelp.activeInHierarchy; 
    }

    /// <summary>
    /// Llamado cuando una pieza se ha soltado en su lugar de origen
    /// </summary>
    public void PiecePlacedCorrectly()
    {
        SelectedPiece = null;
        SetSelectedPieceColor(true);
        
        // Only the IsPlaced flags are checked. ShufflePieces resets them to false.
        if (PuzzleIsDone())
        {
            if (_FXGameSuccess != null)
            {
                Instantiate(_FXGameSuccess, new Vector3(0, 2, -730), Quaternion.identity);
            }
            if (_TextSuccess != null)
            {
                _TextSuccess.gameObject.SetActive(true);
                _StartButton.SetActive(true);
                iTween.ScaleFrom(_TextSuccess.gameObject, iTween.Hash(
                    "scale", Vector3.zero,
                    "time", 1f ,
                    "easetype", iTween.EaseType.easeOutElastic
                ));
            }
        }
    }

    //---- Propiedades

    /// <summary>
    /// Pieza seleccionada
    /// </summary>
    public GameObject SelectedPiece
    {
        get
        {
            return _selectedPiece;
        }
        set
        {
            _selectedPiece = value;
            // Clearing the selection hides the rotate buttons and whitens every piece. Setting a
            // piece tints only that one.
            if(_selectedPiece == null)
            {
                EnableRotatingButtons(false);
                SetSelectedPieceColor(true);
            }
            else
            {
                EnableRotatingButtons(true);
                SetSelectedPieceColor(false);
            }
        }
    }

    /// <summary>
    /// Distancia de retroceso. Si la pieza está fuera del radio de snapeo pero dentro de éste se devuelve a su posición inicial
    /// </summary>
    public float ReturnBackRadius
    {
        get
        {
            return _returnBackRadius;
        }
    }

    //--- Botones

    /// <summary>
    /// Botón de girar a la izquierda
    /// </summary>
    public void RotateLeft()
    {
        // Positive z rotation is counterclockwise in Unity's 2D view, so left is +90 and right is
        // -90.
        RotateSelectedPiece(90);
    }
    /// <summary>
    /// Botón de girar a la derecha
    /// </summary>
    public void RotateRight()
    {
        RotateSelectedPiece(-90);
    }

    private void RotateSelectedPiece(float z_angle)
    {
        if (_selectedPiece != null)
        {
            _selectedPiece.transform.Rotate(new Vector3(0, 0, z_angle));
        }
    }

    private void ReadPiecesPosition()
    {
        RectTransform tr = null;
        _lstPuzzlePieces = new List<GameObject>();
        _lstInitialPiecePositions = new List<PuzzlePieceData>();

        // This finds every active MinigamePuzzlePiece in the scene, not just children of this
        // object, and the order is not guaranteed.
        MinigamePuzzlePiece[] pieces = (MinigamePuzzlePiece[]) FindObjectsOfType(typeof(MinigamePuzzlePiece));

        for (int i = 0; i < pieces.Length; ++i)
        {
            tr = pieces[i].gameObject.GetComponent<RectTransform>();

            // The solved state is the anchored position plus Euler angles, keyed by instance ID.
            PuzzlePieceData data = new PuzzlePieceData(tr.anchoredPosition, tr.rotation.eulerAngles, tr.gameObject.GetInstanceID());
            _lstInitialPiecePositions.Add(data);

            _lstPuzzlePieces.Add(tr.gameObject);
        }
    }

    /// <summary>
    /// Cambia el estado de los botones de rotación
    /// </summary>
    /// <param name="enable"></param>
    private void EnableRotatingButtons(bool enable)
    {
        // With rotation disabled, the buttons stay hidden even while a piece is selected.
        if (!_rotationAvaiable)
            enable = false;

        if (_rotateLeftButton != null)
        {
            _rotateLeftButton.SetActive(enable);
        }
        if (_rotateRightButton != null)
        {
            _rotateRightButton.SetActive(enable);
        }
    }

    private void Setup()
    {
        if (_rotateLeftButton != null)
        {
            // Clearing first stops repeated Setup calls from stacking listeners, which would turn
            // the piece several times per click. RemoveAllListeners leaves Inspector-assigned
            // listeners in place.
            _rotateLeftButton.GetComponent<Button>().onClick.RemoveAllListeners();
            _rotateLeftButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                RotateLeft();
            });
        }
        if (_rotateRightButton != null)
        {
            _rotateRightButton.GetComponent<Button>().onClick.RemoveAllListeners();
            _rotateRightButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                RotateRight();
            });
        }
        if (_TextSuccess != null)
        {
            _TextSuccess.gameObject.SetActive(false);
        }

        EnableRotatingButtons(false);
        // StartPuzzle needs the canvas and the piece list set here, and Start calls it right after
        // Setup.
        GetCanvasReference(transform.parent);
        ReadPiecesPosition();
    }

    /// <summary>
    /// Calcula el tamaño promedio de cada pieza
    /// </summary>
    /// <returns></returns>
    private Vector2 GetAveragePieceSize()
    {
        float width, height;
        width = height = 0;

        foreach (GameObject piece in _lstPuzzlePieces)
        {
            RectTransform tr = piece.GetComponent<RectTransform>();
            width += tr.rect.width * tr.transform.localScale.x;
            height += tr.rect.height * tr.transform.localScale.y;
        }

        // With no pieces, both divisions are 0/0 and yield NaN.
        width /= _lstPuzzlePieces.Count;
        height /= _lstPuzzlePieces.Count;

        return new Vector2(width, height);
    }

    /// <summary>
    /// Calcula el tamaño de cada celda en unidades del canvas
    /// </summary>
    /// <param name="cells"></param>
    /// <returns></returns>
    private Vector2 GetCellSize(int cells)
    {
        // The width is halved because the shuffle area is one side of the screen; the height is
        // the full canvas. Example: a 1920x1080 canvas with 4 cells gives 240x270 per cell.
        float width = _CanvasReference.GetComponent<RectTransform>().rect.width / 2;
        float height = _CanvasReference.GetComponent<RectTransform>().rect.height;

        return new Vector2(width / cells, height / cells);
    }

    /// <summary>
    /// Coloca las piezas en el área de barajado.
    /// </summary>
    private void ShufflePieces()
    {
        Vector3 axis = new Vector3(0, 0, 1);
        // 1. calcular área de distribución. En este caso, la mitad de la pantalla
        int rows_number = Mathf.CeilToInt(Mathf.Sqrt(_lstPuzzlePieces.Count));
        Vector2 offset = GetCellSize(rows_number);
        int rotation = 0;
        // This is the smallest square grid with one cell per piece: 10 pieces give 4 rows and 16
        // cells. There is one flag per cell so no two pieces share a cell.
        bool[] array = new bool[rows_number * rows_number];
        foreach(GameObject go in _lstPuzzlePieces)
        {
            int i = Random.Range(0, rows_number);
            int j = Random.Range(0, rows_number);
            // The loop terminates because there are never fewer cells than pieces. It retries
            // random cells rather than listing the free ones.
            while(array[i*rows_number + j])
            {
                i = Random.Range(0, rows_number);
                j = Random.Range(0, rows_number);
            }
            // Indices are passed 1-based because GetPiecePosition returns the centre of cell (row,
            // col) counting from 1.
            go.GetComponent<MinigamePuzzlePiece>().Position = GetPiecePosition(i+1, j+1, offset);
            go.GetComponent<MinigamePuzzlePiece>().IsPlaced = false;

            // Se añade la rotación
            if(_rotationAvaiable)
            {
                rotation = Random.Range(0, 4);
                // Rotate is relative, so 0 to 3 quarter turns are added to the current rotation.
                go.transform.Rotate(axis, 90 * rotation);
            }

            array[i * rows_number + j] = true;
        }
    }

    /// <summary>
    /// Obtiene la posición para cada pieza
    /// </summary>
    /// <param name="row"></param>
    /// <param name="col"></param>
    /// <param name="avgSize"></param>
    /// <returns></returns>
    private Vector2 GetPiecePosition(int row, int col, Vector2 avgSize)
    {
        float width = _CanvasReference.GetComponent<RectTransform>().rect.width;
        float height = _CanvasReference.GetComponent<RectTransform>().rect.height;

        float x = 0;
        // The origin is the canvas centre. y starts at the top edge, and x starts at the centre,
        // or at the left edge for LEFTSCREEN.
        float y = height / 2;

        if (_shufflePosition == SHUFFLEPOSITION.LEFTSCREEN)
        {
            x -= width / 2;
        }

        // Example: with 240x270 cells, RIGHTSCREEN, a 1080-high canvas, row 1 and col 1 give x =
        // 120 and y = 540 - 270 + 135 = 405, the centre of the top-left cell.
        x += col * avgSize.x - (avgSize.x / 2);
        y += -(row * avgSize.y) + (avgSize.y / 2);

        return new Vector2(x, y);
    }

    /// <summary>
    /// Obtiene una referencia del canvas al que pertenece el minijuego del puzle
    /// </summary>
    /// <param name="trans"></param>
    private void GetCanvasReference(Transform trans)
    {
        // This checks the given transform, then its siblings, then repeats the search from its
        // parent.
        if (trans.gameObject.GetComponent<Canvas>() != null)
        {
            _CanvasReference = trans.gameObject.GetComponent<Canvas>();
        }
        else
        {
            foreach (Transform t in trans.parent)
            {
                if (t.gameObject.GetComponent<Canvas>() != null)
                {
                    _CanvasReference = t.gameObject.GetComponent<Canvas>();
                    return;
                }
            }
            if (trans.parent != null)
            {
                GetCanvasReference(trans.parent);
            }
        }
    }

    /// <summary>
    /// Comprueba si todas las piezas están en su sitio
    /// </summary>
    /// <returns></returns>
    private bool PuzzleIsDone()
    {
        foreach (GameObject piece in _lstPuzzlePieces)
        {
            if (!piece.GetComponent<MinigamePuzzlePiece>().IsPlaced)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Marca de color la pieza seleccionada
    /// </summary>
    /// <param name="resetColor">Si es true pone todas las piezas en el color de seleccionado</param>
    private void SetSelectedPieceColor(bool resetColor = false)
    {
        // Passing false requires _selectedPiece to be non-null; the SelectedPiece setter only does
        // that after assigning a piece. Each piece's first child must hold the Image that gets
        // tinted.
        foreach (GameObject piece in _lstPuzzlePieces)
        {
            if (resetColor)
            {
                piece.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            }
            else if (piece.GetInstanceID() == _selectedPiece.GetInstanceID())
            {
                piece.transform.GetChild(0).GetComponent<Image>().color = _selectedPieceColor;
            }
            else
                piece.transform.GetChild(0).GetComponent<Image>().color = Color.white;
        }
    }
}
