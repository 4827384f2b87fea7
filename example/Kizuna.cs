// KizunaMod's part and the partners' (other mods' survivors): an ally brought in, its signals and
// checks, a bond begun, the Valley scene played.
using KizunaMod;
using RoR2;
using UnityEngine;

public static partial class Host
{
    // Another mod's survivor joins on the player's team, the given metres to his left (3 by default).
    [ConCommand(commandName = "spawn_ally", helpText = "spawn_ally <body name> [metres]")]
    static void SpawnAlly(ConCommandArgs args)
    {
        Vector3 forward = player.inputBank.aimDirection;
        Vector3 left = Vector3.Cross(new Vector3(forward.x, 0f, forward.z).normalized, Vector3.up);
        CharacterBody ally = KizunaAllies.Bring(args.GetArgString(0), player.footPosition + left * (args.Count > 1 ? args.GetArgFloat(1) : 3f));
        if (!ally) throw new ConCommandException("No body " + args.GetArgString(0));
        World.Step();
        Debug.Log("Ally " + Describe(ally, false));
    }

    // The ally nearest the player raises its mod's signal, or sets one of its checks on (value not 0) or off.
    [ConCommand(commandName = "signal", helpText = "signal <name> [value]")]
    static void Signal(ConCommandArgs args)
    {
        string refusal = KizunaAllies.Signal(args.GetArgString(0), args.Count > 1 ? args.GetArgFloat(1) : 1f, player.corePosition);
        if (refusal != null) throw new ConCommandException(refusal);
        Debug.Log(Describe(player, false));
    }

    // KizunaMod begins the player's bond with the partner about, on the nearest enemy.
    [ConCommand(commandName = "bond", helpText = "bond <combo>")]
    static void Bond(ConCommandArgs args)
    {
        string refusal = Kizuna.Begin(args.GetArgString(0), player);
        if (refusal != null) throw new ConCommandException(refusal);
        World.Step();
        Debug.Log(Describe(player, false));
    }

    // KizunaMod's Valley of the End scene plays the fighter's actor; it runs on as the world ticks.
    [ConCommand(commandName = "valley", helpText = "valley <id>")]
    static void Valley(ConCommandArgs args)
    {
        KizunaValleyActor actor = KizunaValley.Play(args.GetArgString(0));
        if (actor == null) throw new ConCommandException("No Valley actor " + args.GetArgString(0));
        Debug.Log("Valley: " + (actor.Model ? actor.Model.name : "no model") + " formed");
    }
}
