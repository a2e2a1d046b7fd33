// The example plays Unity's part and no more: it registers the game's scenes, built in code from the game's own
// components (art is left out), loads the first one and runs the frame loop at a fixed 1/30 s step, reading one
// command a line from standard input and running one frame after each.
using System;
using System.Globalization;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 1f / 30f;

    public static int Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(Scenes.First);
        Engine.Step(FrameTime);
        Console.WriteLine("Scene " + SceneManager.GetActiveScene().name + " loaded");

        bool anyCommand = false;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            anyCommand = true;
            if (words[0] == "quit") break;
            int frames = Run(words);
            for (int i = 0; i < frames; i++) Engine.Step(FrameTime);
        }
        if (!anyCommand) for (int i = 0; i < 90; i++) Engine.Step(FrameTime);
        Console.WriteLine("Ended after " + Time.frameCount + " frames");
        return 0;
    }

    /// <summary>Carries out one command and returns the number of frames to run after it.</summary>
    static int Run(string[] words)
    {
        switch (words[0])
        {
            case "frames":
                return int.Parse(words[1], CultureInfo.InvariantCulture);
            case "click":
                GameObject clicked = Find(words[1]);
                Button button = clicked != null ? clicked.GetComponent<Button>() : null;
                if (button != null) button.onClick.Invoke();
                else if (clicked != null) Console.WriteLine("No button at " + words[1]);
                return 1;
            case "button":
                // Held for one frame, let go after it.
                InputManager.SetButton(words[1], true);
                Engine.Step(FrameTime);
                InputManager.SetButton(words[1], false);
                return 0;
            case "hold":
                InputManager.SetButton(words[1], true);
                return 1;
            case "release":
                InputManager.SetButton(words[1], false);
                return 1;
            case "axis":
                // The value is the last word; the name may hold spaces ("Mouse X").
                InputManager.SetAxis(string.Join(" ", words, 1, words.Length - 2), float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture));
                return 1;
            case "send":
                GameObject target = Find(words[1]);
                object argument = words.Length > 3 ? Argument(words[3]) : null;
                if (words[2] == "OnControllerColliderHit" && argument is Collider) argument = new ControllerColliderHit((Collider)argument);
                // A physics contact comes before Update, and only while both colliders are on; an animation event (any
                // other message) after Update.
                Collider other = argument is ControllerColliderHit ? ((ControllerColliderHit)argument).collider : argument as Collider;
                if (target == null) return 1;
                if (other == null) Engine.SendAnimationEvent(target, words[2], argument);
                else if (Contact(target, other)) target.SendMessage(words[2], argument);
                else Console.WriteLine("No contact: the collider of " + words[1] + " or " + words[3] + " is off");
                return 1;
            case "where":
                GameObject seen = Find(words[1]);
                if (seen != null) Console.WriteLine(words[1] + " at " + seen.transform.position);
                return 0;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                return 1;
        }
    }

    static bool Contact(GameObject target, Collider other)
    {
        Collider own = target.GetComponent<Collider>();
        return own != null && own.enabled && other.enabled;
    }

    static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go == null) Console.WriteLine("No active object at " + path);
        return go;
    }

    static object Argument(string word)
    {
        int i;
        float f;
        if (int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
        if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
        // A physics contact names the other object: its collider is passed, as the physics engine would.
        GameObject other = GameObject.Find(word);
        Collider collider = other != null ? other.GetComponent<Collider>() : null;
        if (collider != null) return collider;
        return word;
    }
}
