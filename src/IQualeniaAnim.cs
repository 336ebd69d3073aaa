using UnityEngine;
using DG.Tweening;

// An object that defines an animation at a high level without using the tween system
public interface IQualeniaAnim
{
    // Probably called once on start
    void Start();
    // Called every frame (if not ended)
    void Tick();
    // If true, no more Tick() are called and the End() function is called then the reference to the 
    // animation is destroyed if refcounted
    bool IsEnded { get; }
    // Forcefully end the animation if IsEnded was false
    void End();
    // Create a debug gui
    void CreateDebug(GameObject o);
}
