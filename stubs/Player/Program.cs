// Stand-in for the Unity player, written for this project: starts the game, then runs frames and
// reads touches and clicks from standard input, one command a line.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boots the game and runs one frame, then runs stdin commands until input ends; down and move take
/// X as a fraction of screen width, and a numeric command with an unparsable argument falls to the
/// unknown-command error.
/// </summary>
public class Program
{
    public static void Main()
    {
        Host.Boot(typeof(GameController).Assembly);
        Host.Frame();

        Console.Write("> ");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0)
            {
                Run(words[0], words.Length > 1 ? words[1] : null);
            }
            Console.Write("> ");
        }
    }

    static void Run(string command, string arg)
    {
        float number;
        bool isNumber = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out number);

        if (command == "frames" && isNumber)
        {
            for (int i = 0; i < (int)number; i++)
            {
                Host.Frame();
            }
        }
        else if (command == "down" && isNumber)
        {
            Host.TouchDown(number);
        }
        else if (command == "move" && isNumber)
        {
            Host.TouchMove(number);
        }
        else if (command == "up")
        {
            Host.TouchUp();
        }
        else if (command == "click" && arg != null)
        {
            if (!Host.Click(arg))
            {
                Console.WriteLine("error: no button " + arg + " is shown");
            }
        }
        else if (command == "show")
        {
            foreach (GameObject go in Host.Objects)
            {
                Text text = go.GetComponent<Text>();
                TextMesh mesh = go.GetComponent<TextMesh>();
                if (go.activeInHierarchy && (text || mesh))
                {
                    Console.WriteLine(go.name + ": " + (text ? text.text : mesh.text).Replace("\n", " "));
                }
            }
        }
        else if (command == "where" && arg != null)
        {
            foreach (GameObject go in Host.Objects)
            {
                if (go.activeInHierarchy && go.name.StartsWith(arg))
                {
                    Console.WriteLine(go.name + " " + go.transform.position);
                }
            }
        }
        else
        {
            Console.WriteLine("error: unknown command (frames N, down X, move X, up, click NAME, show, where NAME)");
        }
    }
}
