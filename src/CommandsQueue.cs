/*
 * Runs NetCommands one at a time in the order they were added, through a lazily created single
 * instance. Only the head command has its request sent. DoUpdate must be called repeatedly: it
 * drops a completed head and sends the next one. A failed head drops the head, and every queued
 * command behind it gets OnError with an empty message before the queue is cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using utils;

internal class CommandsQueue
{
    private static CommandsQueue _instance;
    private List<NetCommand> _commands = new List<NetCommand>();

    private static CommandsQueue Instance
    {
        get
        {
            if (_instance == null)
                _instance = new CommandsQueue();
            return _instance;
        }
    }

    public static void AddCommand(NetCommand cmd)
    {
        Instance._commands.Add(cmd);
        // A request is sent here only when the queue was empty before this add; otherwise DoUpdate
        // sends it later.
        if (Instance._commands.Count == 1)
            Instance._commands[0].SendRequest();
    }

    public static void DoUpdate()
    {
        if (Instance._commands.Count == 0) return;
        var cmd = Instance._commands[0];
        if (cmd.IsComplete)
        {
            Instance._commands.RemoveAt(0);
            if (Instance._commands.Count > 0) Instance._commands[0].SendRequest();
        }

        if (cmd.IsFailed)
        {
            Instance._commands.RemoveAt(0);
            foreach (var cm in Instance._commands)
                cm.OnError(string.Empty);
            Instance._commands.Clear();
        }
    }
}
