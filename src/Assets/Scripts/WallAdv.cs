/*
 * On each enable, shows a random texture from the list on this renderer's material.
 */
using UnityEngine;
using System.Collections.Generic;

public class WallAdv : MonoBehaviour {


	[SerializeField]
	private List<Texture> _textureList;

	void OnEnable()
	{
		renderer.material.mainTexture = _textureList[Random.Range(0,_textureList.Count)];
	}
}
