/*
 * Maps a game object to a string naming its input state.
 */
using UnityEngine;

public interface IQualeniaInputStateEvaluator
{
    string EvaluateState(UnityEngine.GameObject o);
}
