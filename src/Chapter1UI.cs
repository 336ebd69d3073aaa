using CthulhuRealmsCore;
using UnityEngine;

public class Chapter1UI : UiScreen
{
    public Chapter1UI()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
