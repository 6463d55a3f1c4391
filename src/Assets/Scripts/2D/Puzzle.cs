/*
 * Runs a drag-and-drop matching minigame. Start takes each piece's scene position as its target,
 * then moves every piece onto a randomly chosen anchor. Press, Drag and Release share
 * _currentPiece: Press picks up a piece that is not yet placed, Drag moves it to the mouse, and
 * Release either snaps it to its target and counts it or sends it back to where it was picked up.
 * When every piece is counted, the object is deactivated.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// Encaje del videojuego
/// </summary>
public class Puzzle : MonoBehaviour
{
    // Lista de todas las piezas y lista de todos los huecos donde van
    [SerializeField]
    private List<GameObject> _piecesList;
    [SerializeField]
    private List<GameObject> _shuffledPiecesAnchorList;
    [SerializeField]
    private Text _scoreText;
    [SerializeField]
    private bool _hasRotation;
    [SerializeField]
    private float _errorMargin;

    private List<Vector3> _resultPositionList;
    private List<Vector3> _resultRotationList;
    private List<Vector3> _shuffledPositions;
    private GameObject _currentPiece;
    private int _piecesCounter;
    private List<GameObject> _placedPiecesList;
    private Vector2 _lastPos;

    // Use this for initialization
    void Start()
    {
        _piecesCounter = 0;
        _placedPiecesList = new List<GameObject>();
        // The score shows placed pieces over the total, for example "0 / 6" at start.
        _scoreText.text = _piecesCounter.ToString() + " / " + _piecesList.Count;
        SaveStartPositions();
        // This must run after SaveStartPositions; in the other order the targets would be the
        // shuffled positions.
        ShufflePieces();

    }

    public void Drag(GameObject go)
    {
        Debug.Log("Drag");

        // Dragging does nothing unless a Press has set a piece, and the go argument is not used.
        if (_currentPiece == null)
            return;

        Vector2 pos = Input.mousePosition;

        _currentPiece.transform.position = pos;

        Debug.Log("pos " + pos);
    }

    public void Press(GameObject go)
    {

        // Only one piece can be held at a time; later presses are ignored until Release clears it.
        if (_currentPiece != null)
            return;

        Debug.Log("Press");


        // Placed pieces stay in _placedPiecesList, so they can't be picked up again and can't be
        // counted twice.
        if (_piecesList.Find(e => e == go) != null && !_placedPiecesList.Contains(go))
        {
            _currentPiece = go;
            // Saved so that a failed Release can put the piece back here.
            _lastPos = go.transform.position;

        }
    }

    public void Release(GameObject go)
    {
        Debug.Log("Release_______________________________________");

        if (_currentPiece == null)
        {
            Debug.Log("No current piece selected");
            return;
        }


        if (CheckCondition())
        {

            _currentPiece = null;

            // The counter only grows in CheckCondition, once per piece, so it equals the count
            // only after every piece is placed.
            if (_piecesCounter == _piecesList.Count)
            {
                Win();
            }
        }
        else
        {
            _currentPiece.transform.position = _lastPos;
            _currentPiece = null;
        }


    }

    #region Minigame

    /// <summary>
    /// Guarda la posición origen de las piezas
    /// </summary>
    private void SaveStartPositions()
    {
        // Hacemos un foreach de las piezas y guardamos en una lista la posicion de cada gameobject
        _resultPositionList = new List<Vector3>();

        foreach (GameObject g in _piecesList)
        {
            _resultPositionList.Add(g.transform.position);
        }
    }

    private void ShufflePieces()
    {
        int pos = -1;

        _shuffledPositions = new List<Vector3>();

        foreach (GameObject go in _shuffledPiecesAnchorList)
        {
            _shuffledPositions.Add(go.transform.position);
        }

        // Each chosen anchor position is removed from the list, so no two pieces share one. This
        // needs at least as many anchors as pieces.
        for (int i = 0; i < _piecesList.Count; ++i)
        {
            pos = UnityEngine.Random.Range(0, _shuffledPositions.Count);

            _piecesList[i].transform.position = _shuffledPositions[pos];

            _shuffledPositions.RemoveAt(pos);
        }
    }

    /// <summary>
    /// Comprueba si y las piezas están en su posición correspondiente
    /// </summary>
    /// <returns></returns>
    private bool CheckCondition(bool checkRotation = false)
    {
        int piecePosition = -1;
        bool res = false;
        bool rot = false;
        // Pieces and target positions share an index, because both lists were built in the same
        // order.
        piecePosition = _piecesList.FindIndex(p => p == _currentPiece);
        // Obtener la posición de la posición original.
        // Comprobamos si la posición g.position está hasta cierta distancia entre el original y igual la rotation
        if (_currentPiece.transform.position.x <= _resultPositionList[piecePosition].x + _errorMargin)
        {
            if (_currentPiece.transform.position.x >= _resultPositionList[piecePosition].x - _errorMargin)
            {
                if (_currentPiece.transform.position.y <= _resultPositionList[piecePosition].y + _errorMargin)
                {
                    if (_currentPiece.transform.position.y >= _resultPositionList[piecePosition].y - _errorMargin)
                    {
                        // Snaps the piece exactly onto its target and updates the score.
                        _currentPiece.transform.position = _resultPositionList[piecePosition];
                        _piecesCounter++;
                        _placedPiecesList.Add(_currentPiece);
                        _scoreText.text = _piecesCounter.ToString() + " / " + _piecesList.Count;
                        res = true;
                    }
                }
            }
        }

        if (res && checkRotation) { 
            if (_currentPiece.transform.rotation.eulerAngles == _resultRotationList[piecePosition])
            {
                rot = true;
            }
        }


        if (checkRotation)
        {
            return res && rot;
        }

        return res;
    }

    private void Win()
    {
        CloseMinigame();
    }

    /// <summary>
    /// Cierra el minijuego
    /// </summary>
    private void CloseMinigame()
    {
        gameObject.SetActive(false);
    }

    #endregion
}
