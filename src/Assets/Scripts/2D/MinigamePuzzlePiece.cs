/*
 * Lets a puzzle piece be picked, dragged and dropped with the left mouse button, using the
 * MinigamePuzzle found at Start for help state, distance checks and placement. Each frame Update
 * polls the mouse: a press raycasts for this piece, a release drops it, and while selected it
 * follows mouse movement. A drop either snaps and locks the piece or sends it back to the position
 * recorded by PieceShuffled or Position.
 */
using UnityEngine;

[RequireComponent(typeof(PolygonCollider2D))]
public class MinigamePuzzlePiece : MonoBehaviour
{
    private MinigamePuzzle _PuzzleGameScript;
    private bool _PiecePlaced;
    private PolygonCollider2D _collider;
    private bool _selected;
    private Vector3 _initialPosition;

    void Awake()
    {

    }

    void Start()
    {
        _collider = GetComponent<PolygonCollider2D>();
        _PuzzleGameScript = (MinigamePuzzle)FindObjectOfType(typeof(MinigamePuzzle));
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            OnPointerDown();
        }

        // Release is handled before the drag step, so on the release frame OnDrop clears _selected
        // and no further movement is applied.
        if (Input.GetMouseButtonUp(0) && _selected)
        {
            OnDrop();
        }
        if (_selected)
        {
            OnDrag();
        }
    }

    public void PieceShuffled()
    {
        _initialPosition = transform.position;
    }

    /// <summary>
    /// Checkea si se ha seleccionado la pieza
    /// </summary>
    /// <returns></returns>
    private bool CheckPieceSelected()
    {
        if (_PuzzleGameScript.HelpOpened())
            return false;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity);

        // Only the first collider hit along the ray counts, so a piece under another collider is
        // not selected.
        return hit.collider != null && hit.collider.gameObject == this.gameObject;
    }

    /// <summary>
    /// Marca la pieza como seleccionada
    /// </summary>
    void OnBeginDrag()
    {
        GetComponent<RectTransform>().SetAsLastSibling();
        _PuzzleGameScript.SelectedPiece = this.gameObject;
    }

    void OnDrag()
    {
        // Moves by mouse axis deltas scaled by 1.5 rather than following the cursor position.
        Vector3 pos = new Vector3(Input.GetAxis("Mouse X") * 1.5f, Input.GetAxis("Mouse Y") * 1.5f, 0);

        transform.position += pos;
    }

    void OnDrop()
    {
        Vector2 correctPosition;

        float result = _PuzzleGameScript.DistanceToCorrectPosition(out correctPosition, this.gameObject);

        if (result == 0) // llegó a la posición de origen, esta dentro del radio de snapeo
        {
            GetComponent<RectTransform>().anchoredPosition = correctPosition;
            _PiecePlaced = true;
            _selected = false;
            _PuzzleGameScript.PiecePlacedCorrectly();
        }
        else if (result <= _PuzzleGameScript.ReturnBackRadius)
        {
            _PiecePlaced = false;
            GetComponent<RectTransform>().anchoredPosition = _initialPosition;
        }

        // A drop farther than the return radius leaves the piece where it was released; selection
        // ends either way.
        _selected = false;
    }

    void OnPointerDown()
    {
        // A snapped piece ignores clicks until IsPlaced is set back to false.
        if (_PiecePlaced)
            return;

        _selected = CheckPieceSelected();
        if (_selected)
        {
            GetComponent<RectTransform>().SetAsLastSibling();
            _PuzzleGameScript.SelectedPiece = this.gameObject;
        }
    }

    public bool IsPlaced
    {
        set { _PiecePlaced = value; }
        get { return _PiecePlaced; }
    }

    public Vector2 Position
    {
        set
        {
            _initialPosition = value;
            GetComponent<RectTransform>().anchoredPosition = value;
        }
    }
}
