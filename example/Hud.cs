// The player's HUD, as the player sees it: what each shown part of it displays.
using System.Text;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>
    /// Logs one entry per HUD: a header naming the body it follows (nobody if there is none or it
    /// was destroyed), then the lines Walk appends. The arguments are never read.
    /// </summary>
    [ConCommand(commandName = "hud", helpText = "hud")]
    static void Hud(ConCommandArgs args)
    {
        foreach (HUD hud in HUD.readOnlyInstanceList)
        {
            GameObject target = hud.targetBodyObject;
            StringBuilder text = new StringBuilder("HUD of " + (target ? target.name : "nobody"));
            Walk(hud.transform, "", text);
            Debug.Log(text.ToString());
        }
    }

    // Each shown part with something on it, by its path: images (lit when drawn untinted, else their
    // tint), texts, a scale other than 1, tooltips.

    static void Walk(Transform part, string path, StringBuilder text)
    {
        foreach (Transform child in part)
        {
            // A part switched off itself is skipped along with everything under it.
            if (!child.gameObject.activeSelf) continue;
            string at = path + child.name;
            StringBuilder shows = new StringBuilder();
            foreach (Graphic graphic in child.GetComponents<Graphic>())
            {
                if (!graphic.enabled) continue;
                if (graphic is TMP_Text label)
                {
                    // Empty text adds nothing, and a text part never gets an image entry.
                    if (label.text.Length > 0) shows.Append($" \"{label.text}\"");
                    continue;
                }
                Sprite sprite = (graphic as Image)?.sprite;
                // The tint test is exact, so half-alpha white (1, 1, 1, 0.5) already counts as
                // tinted.
                shows.Append(" image " + (sprite ? sprite.name : "blank") + (graphic.color == Color.white ? " lit" : " tinted " + graphic.color));
            }
            // Only x is shown: (1.25, 1, 1) gives scale 1.25, but (1, 2, 1) gives scale 1.
            if (child.localScale != Vector3.one) shows.Append($" scale {child.localScale.x:0.##}");
            TooltipProvider tooltip = child.GetComponent<TooltipProvider>();
            if (tooltip && !string.IsNullOrEmpty(tooltip.titleToken))
            {
                // An override text wins over the body token. Line breaks become spaces so the part
                // stays on one log line.
                string body = (tooltip.overrideBodyText ?? Language.GetString(tooltip.bodyToken)).Replace("\n", " ");
                shows.Append($" tooltip \"{Language.GetString(tooltip.titleToken)}: {body}\"");
            }
            // Parts with nothing to show get no line, but their children are still walked.
            if (shows.Length > 0) text.Append("\n  " + at + ":" + shows);
            Walk(child, at + "/", text);
        }
    }
}
