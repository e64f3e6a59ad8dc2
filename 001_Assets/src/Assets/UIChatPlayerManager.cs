/*
 * Unity component whose only state is a public string-to-string dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIChatPlayerManager : MonoBehaviour {
	public Dictionary<string, string> albums = new Dictionary<string, string>();
}
