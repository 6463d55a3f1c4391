using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Esta clase nos permite tener una baraja desordenada de data como enteros, indices de un array, etc.
/// </summary>
public class ShuffleBag
{
	int _size;
	// Lista que almacenara los datos que meteremos en el bag
	List<int> _elements;

	public ShuffleBag(int size)
	{
		_size = size;
		// size only presizes the list; it does not limit how many items Add accepts.
		_elements = new List<int>(size);
	}

	public ShuffleBag() : this(0)
	{
	}

	/// <summary>
	/// Añade number veces el data
	/// </summary>
	/// <param name="number"></param>
	/// <param name="data"></param>
	public void Add(int number, int data)
	{
		for (int i = 0; i < number; ++i)
		{
			_elements.Add(data);
		}
	}

	/// <summary>
	/// Genera un orden aleatorio dentro del bag
	/// </summary>
	public void Shuffle()
	{
		// Random del motor: un System.Random nuevo en cada llamada se siembra con el reloj y repite el orden
		int n = _elements.Count;

		while (n > 1)
		{
			n--;
			// This is a Fisher–Yates shuffle. k runs from 0 to n inclusive because the int
			// Random.Range excludes its upper bound; leaving out n would bias the order.
			int k = Random.Range(0, n + 1);
			int tmp = _elements[k];
			_elements[k] = _elements[n];
			_elements[n] = tmp;
		}
	}

	/// <summary>
	/// Devuelve un dato de forma aleatoria
	/// </summary>
	/// <returns></returns>
	public int GetData()
	{
		int data = -1;
		// -1 means empty, so a stored -1 can't be told apart from an empty bag.
		if (_elements == null || _elements.Count == 0)
			return data;

		data = _elements[0];
		_elements.RemoveAt(0);

		return data;
	}
}
