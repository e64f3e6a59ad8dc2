using System;
using UnityEngine;

public class SelectCharacterModel : MonoBehaviour
{
    public int miSchool;
    public bool mbMale;
    // Use this for initialization
    void Awake()
    {
        // The integer Random.Range excludes its maximum, so the school is 1, 2 or 3. mbMale is
        // true when the draw from {0, 1} gives 1.
        miSchool = UnityEngine.Random.Range(1, 4);
        mbMale = UnityEngine.Random.Range(0, 2) == 1;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
