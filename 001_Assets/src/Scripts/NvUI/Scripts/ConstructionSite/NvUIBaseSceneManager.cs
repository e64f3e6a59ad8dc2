using UnityEngine;

// The base of the controller script of a UI scene (NvUIConstructionSceneManager for the construction site's UI):
// a scene object whose subclass holds the scene's model and view.
public class NvUIBaseSceneManager : MonoBehaviour
{
}
