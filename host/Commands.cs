using System.Collections.Generic;
using System.Globalization;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The console's commands, the player's hands: the host reads them from standard input and tests
/// call them the same way. Each returns what it prints.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Builds and loads the scene, then runs its first second.
    /// </summary>
    public static void Start()
    {
        GameScene.Build();
        PlayerLoop.LoadScene(typeof(GameManager).Assembly);
        PlayerLoop.Run(1f);
    }

    public static string Run(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        float number;
        switch (parts[0])
        {
            case "":
                return "";
            case "click":
                return Click(arg);
            case "wait":
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return "wait: seconds expected";
                }
                PlayerLoop.Run(number);
                return "";
            case "pause":
                PlayerLoop.Pause();
                return "";
            case "resume":
                PlayerLoop.Resume();
                return "";
            case "swipe":
                return Swipe(arg);
            case "key":
                return Key(arg);
            case "tweak":
                return Tweak(arg);
            case "show":
                return string.Join("\n", Show());
            default:
                return "unknown command: " + parts[0] + " (click NAME, wait SECONDS, pause, resume, swipe N, key NAME [SECONDS], tweak NAME VALUE, show)";
        }
    }

    /// <summary>
    /// The player taps the active object named name: its Button when interactable, else the click
    /// handlers on it or, as Unity's events bubble, on its nearest parent that has some.
    /// </summary>
    public static string Click(string name)
    {
        GameObject target = null;
        bool hidden = false;
        foreach (GameObject go in new List<GameObject>(PlayerLoop.Objects))
        {
            if (Name(go) != name)
            {
                continue;
            }
            if (!go.activeInHierarchy)
            {
                hidden = true;
            }
            else if (target == null || (Handlers(target) == null && Handlers(go) != null))
            {
                target = go;
            }
        }
        if (target == null)
        {
            return hidden ? name + " is hidden" : "nothing named " + name;
        }
        Button button = target.GetComponent<Button>();
        IPointerClickHandler[] handlers = Handlers(target);
        if (button != null && button.interactable)
        {
            Tap(button.onClick.Invoke);
        }
        else if (handlers != null)
        {
            foreach (IPointerClickHandler handler in handlers)
            {
                Tap(() => handler.OnPointerClick(new PointerEventData()));
            }
        }
        else
        {
            return name + (button != null ? " is not interactable" : " takes no taps");
        }
        return "";
    }

    // As Unity's event system does, a failing handler is logged and the game goes on.
    static void Tap(System.Action action)
    {
        try
        {
            action();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e);
        }
    }

    public static string Swipe(string page)
    {
        int index;
        if (!int.TryParse(page, out index))
        {
            return "swipe: page number expected";
        }
        foreach (GameObject go in PlayerLoop.Objects)
        {
            EnhancedScroller scroller = go.GetComponent<EnhancedScroller>();
            if (scroller != null && go.activeInHierarchy)
            {
                string answer = "";
                Tap(() => answer = scroller.Swipe(index) ? "" : "no page " + index);
                return answer;
            }
        }
        return "no scroller on screen";
    }

    /// <summary>
    /// The key goes down; with seconds it is held that long while frames run. Then it is let go.
    /// </summary>
    public static string Key(string arg)
    {
        string[] parts = arg.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        KeyCode key;
        float seconds = 0f;
        if (parts.Length == 0 || !System.Enum.TryParse(parts[0], out key) || !System.Enum.IsDefined(key)
            || parts.Length > 1 && !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            return "key: Space or LeftShift expected, then seconds";
        }
        Input.Press(key);
        PlayerLoop.Run(seconds);
        Input.Release(key);
        return "";
    }

    /// <summary>
    /// Types a value into the field of the tweaks panel's value named name.
    /// </summary>
    public static string Tweak(string arg)
    {
        string[] parts = arg.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        float value;
        if (parts.Length != 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            return "tweak: name and value expected";
        }
        foreach (GameObject go in PlayerLoop.Objects)
        {
            TweakableFloat tweak = go.GetComponent<TweakableFloat>();
            if (tweak != null && Name(go) == parts[0])
            {
                if (!go.activeInHierarchy)
                {
                    return parts[0] + " is hidden";
                }
                tweak.FloatValue.Value = value;
                return "";
            }
        }
        return "nothing named " + parts[0];
    }

    /// <summary>
    /// The screen as a player reads it: every active Text, the filled bars as percentages, and the
    /// x of the bottle and of the live camera.
    /// </summary>
    public static List<string> Show()
    {
        List<string> lines = new List<string>();
        foreach (GameObject go in PlayerLoop.Objects)
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            foreach (Text text in go.GetComponents<Text>())
            {
                lines.Add(Name(go) + ": " + text.text.Replace("\n", " "));
            }
            Image image = go.GetComponent<Image>();
            if (image != null && GameScene.FilledImages.Contains(Name(go)))
            {
                lines.Add(Name(go) + ": " + (int)(image.fillAmount * 100f) + "%");
            }
            if (go.CompareTag("Player") || go.GetComponent<Camera>() != null)
            {
                lines.Add(Name(go) + ": x " + go.transform.position.x.ToString("F2", CultureInfo.InvariantCulture));
            }
        }
        return lines;
    }

    /// <summary>
    /// The name without the "(Clone)" that Instantiate adds.
    /// </summary>
    public static string Name(GameObject go)
    {
        string name = go.name;
        while (name.EndsWith("(Clone)"))
        {
            name = name.Substring(0, name.Length - 7).TrimEnd();
        }
        return name;
    }

    static IPointerClickHandler[] Handlers(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            IPointerClickHandler[] handlers = t.GetComponents<IPointerClickHandler>();
            if (handlers.Length > 0)
            {
                return handlers;
            }
        }
        return null;
    }
}
