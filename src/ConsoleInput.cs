/*
 * Dispatches console text to commands: text is split on semicolons, each line is trimmed and cut
 * at its first space into a command word and an argument, and the word is matched
 * case-insensitively against the commands list.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using qualenia.cardsystem;

public class ConsoleInput : MonoBehaviour
{
    public ConsoleCommand[] commands;

    [Serializable]
    public class ConsoleInputEvent : UnityEvent<string>
    {
    }

    public ConsoleInputEvent onInput;

    private void HandleCommand(string incmd, string arg)
    {
        var cmd = incmd.ToLower();
        foreach (var c in commands)
        {
            if (c.Command.ToLower() == cmd)
            {
                c.OnCommand.Invoke(arg);
                // Only the first matching entry fires, so a duplicated command word never reaches
                // later entries.
                break;
            }
        }
    }

    private void HandleLine(string text)
    {
        var trimmed = text.Trim();
        int idxSpace = trimmed.IndexOf(' ');
        // With no space the whole line is the command and the argument is null; "spawn  card x"
        // gives command "spawn" and argument "card x".
        if (idxSpace < 0)
        {
            HandleCommand(trimmed, null);
        }
        else
        {
            HandleCommand(trimmed.Substring(0, idxSpace).Trim(),
                trimmed.Substring(idxSpace + 1).Trim());
        }

        // Fires for every trimmed line, whether or not a command matched.
        onInput.Invoke(trimmed);
    }

    public virtual void OnConsoleInput(string text)
    {
        string[] splitLines = text.Split(';');
        foreach (var line in splitLines)
        {
            HandleLine(line);
        }
    }
}
