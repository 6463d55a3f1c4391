using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
	/// <summary>
	/// Logica al cargar el nivel
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}
}
