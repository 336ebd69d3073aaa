/*
 * Serializable pairing of a command word with the UnityEvent that receives its argument text.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ConsoleCommand
{
    public string Command;

    [Serializable]
    public class ConsoleInputEvent : UnityEvent<string>
    {
    }

    public ConsoleInputEvent OnCommand;
}
