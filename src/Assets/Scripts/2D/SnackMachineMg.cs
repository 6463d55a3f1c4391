using UnityEngine;
using System.Collections.Generic;

public class SnackMachineMg : MonoBehaviour
{
	public enum STATE
	{
		SETUP,
		INTRO,
		START,
		SPAWNING,
		SPAWNED,
		LEAVING,
		WAIT
	};

	STATE _state;

	// Unity no serializa listas anidadas: cada fila de la matriz va en una clase serializable
	[System.Serializable]
	public class CellRow
	{
		public List<GameObject> Cells;
	}

    [SerializeField]
    private List<CellRow> _cellMatrix;
	[SerializeField]
	private float _minFreeCellsRatio;
	[SerializeField]
	private float _maxFreeCellsRatio;

	private List<GameObject> _freeCellList;
	private List<List<GameObject>> _cellMatrixCopy;
	private int _freeCellsToSpawn;

	void Start()
	{
		Setup();
	}
    
	void Update ()
	{
	
	}

	/// <summary>
	/// Configura el juego 
	/// </summary>
	private void Setup()
	{
		// Fraccion de las casillas que deberán de quedar libres
		float ratio = Random.Range(_minFreeCellsRatio, _maxFreeCellsRatio);
		int numberOfCells = 0;
		int cellToSubtract = -1;

		_freeCellList = new List<GameObject>();

		for (int i = 0; i < _cellMatrix.Count; ++i)
		{
			numberOfCells += _cellMatrix[i].Cells.Count;
		}

		// Example: 3 rows of 4 cells at ratio 0.5 give 6; the loop below takes one cell per row,
		// leaving 3. The count goes negative when the rounded value is below the row count.
		_freeCellsToSpawn = Mathf.RoundToInt(ratio * numberOfCells);

        // Almacenar celdas vacias y restar al numero de free cells

        // Guardamos en una lista las celdas que estarán libres
        for (int i = 0; i < _cellMatrix.Count; i++)
        {
            // Every row needs at least one cell, or indexing the empty row throws.
            cellToSubtract = Random.Range(0, _cellMatrix[i].Cells.Count);
            _freeCellList.Add(_cellMatrix[i].Cells[cellToSubtract]);
            _freeCellsToSpawn--;
        }
    }

}
