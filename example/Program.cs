// The hosts' part, and nothing more: what BepInEx, the game and its console do around the plug-in.
// The host commands below each call the path the game or a player would.
using System;
using System.Linq;
using System.Text;
using BepInEx.Configuration;
using EntityStates;
using KizunaMod;
using RoR2;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using SasukeShippudenMod;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using GameConsole = RoR2.Console;

// The game's console finds the host commands as it finds the mod's.
[assembly: HG.Reflection.SearchableAttribute.OptIn]

public static class Program
{
    /// <summary>
    /// Start must run first, since it loads the content packs that Summary, CharacterSelect and
    /// StartRun look the survivor up in; StartRun then sets Host.player, which Describe and every
    /// player command read. After that, each console line is submitted until standard input ends
    /// and ReadLine returns null.
    /// </summary>
    public static void Main()
    {
        Host.Start();
        System.Console.WriteLine(Host.Summary());
        Host.CharacterSelect();
        Host.StartRun();
        System.Console.WriteLine(Host.Describe(Host.player, true));
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            // Blank or whitespace-only lines are dropped here, so they reach neither the console
            // nor Report.
            if (line.Trim().Length > 0) Host.Submit(line);
        }
    }
}

public static partial class Host
{
    /// <summary>
    /// Start assigns this, and its truth test there makes a second Start return at once, without
    /// adding another plug-in or loading the packs again.
    /// </summary>
    public static SasukeShippudenPlugin plugin;
    /// <summary>
    /// The local player's body; StartRun and next_stage replace it because a new run or stage
    /// spawns a new body, and the commands act on whichever body it holds.
    /// </summary>
    public static CharacterBody player;

    // The loader adds the plug-in (its Awake runs), the game loads the content packs.
    public static void Start()
    {
        if (plugin) return;
        GameObject loader = new GameObject("BepInEx_Manager");
        plugin = loader.AddComponent<SasukeShippudenPlugin>();
        ContentManager.LoadContentPacks();
        // Every server damage report is logged; when the attacker or victim body is null, the ?.
        // prints an empty name instead of throwing.
        GlobalEventManager.onServerDamageDealt += report =>
            Debug.Log($"  {report.attackerBody?.name} hit {report.victimBody?.name} for {report.damageDealt:0.##}");
    }

    /// <summary>
    /// First throws when no survivor's body prefab has this name, as it does before Start has
    /// loaded the packs.
    /// </summary>
    static SurvivorDef Survivor() => SurvivorCatalog.allSurvivorDefs.First(def => def.bodyPrefab.name == "SasukeShippudenBody");

    // The character select: the survivor's display stands on a mannequin slot for a moment, then goes.
    public static void CharacterSelect()
    {
        // The mannequin controller is on the slot before the display is made its child; half a
        // second of ticks lets the display start up, Report lists what that produced, and
        // destroying the slot takes the display with it.
        GameObject slot = new GameObject("SurvivorMannequinSlot");
        slot.AddComponent<RoR2.SurvivorMannequins.SurvivorMannequinSlotController>();
        UnityEngine.Object.Instantiate(Survivor().displayPrefab, slot.transform);
        World.Tick(0.5f);
        Debug.Log("Character select: " + Language.GetString(Survivor().displayNameToken));
        Report();
        UnityEngine.Object.DestroyImmediate(slot);
    }

    // The game: a run on a stand-in stage with the survivor as the local player, on the
    // lobby's difficulty (Rainstorm unless new_run names another) and loadout; the user ticks.
    public static CharacterBody StartRun(DifficultyIndex difficulty = DifficultyIndex.Normal)
    {
        // The lobby's static loadout is passed in, so picks made with the loadout command before
        // new_run apply to the run that starts.
        RoR2.Run.Start(Survivor(), difficulty, loadout);
        // Takes the first local player's master, so the host assumes a single player.
        player = PlayerCharacterMasterController.instances[0].master.GetBody();
        return player;
    }

    public static void Submit(string line)
    {
        // Submitted with no network user as sender; Report then lists what the command caused.
        GameConsole.instance.SubmitCmd(null, line);
        Report();
    }

    // What happened since the last listing: sounds played, chat lines sent, achievements granted.
    static int heard, chatted, granted;
    /// <summary>
    /// The three counters hold how many sounds, chat messages and achievements were already listed;
    /// each call skips that many and then moves them up to the current counts, so each entry is
    /// listed once. For example, with heard at 5 and two new sounds, Skip(5) lists the two and
    /// heard becomes 7.
    /// </summary>
    static void Report()
    {
        if (Util.playedSounds.Count > heard) Debug.Log("  sounds: " + string.Join(", ", Util.playedSounds.Skip(heard)));
        // Only SimpleChatMessage entries are printed, but chatted counts every message, so other
        // kinds are passed over for good.
        foreach (Chat.SimpleChatMessage message in Chat.sentMessages.Skip(chatted).OfType<Chat.SimpleChatMessage>())
        {
            Debug.Log("  chat: " + Language.GetString(message.baseToken));
        }
        foreach (string achievement in AchievementManager.grantedAchievements.Skip(granted))
        {
            Debug.Log($"  achievement {achievement}: unlocks {AchievementManager.GetAchievementDef(achievement).unlockableRewardIdentifier}");
        }
        heard = Util.playedSounds.Count;
        chatted = Chat.sentMessages.Count;
        granted = AchievementManager.grantedAchievements.Count;
    }

    public static string Summary()
    {
        // Picks the plug-in's own pack by its MODUID; First throws if that pack is not loaded.
        ContentPack pack = ContentManager.allLoadedContentPacks.First(p => p.identifier == SasukeShippudenPlugin.MODUID);
        StringBuilder text = new StringBuilder();
        foreach (SurvivorDef survivor in pack.survivorDefs)
        {
            CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
            text.AppendLine($"Survivor {Language.GetString(body.baseNameToken)} ({Language.GetString(body.subtitleNameToken)}): body {body.name}, "
                + $"{body.baseMaxHealth} HP, {body.baseRegen} regen, {body.baseArmor} armor, {body.baseDamage} damage, {body.baseMoveSpeed} speed, {body.baseJumpCount} jumps");
            SkillLocator skills = body.GetComponent<SkillLocator>();
            // Only the four main slots are listed; any other GenericSkill on the body is left out.
            foreach (GenericSkill slot in new[] { skills.primary, skills.secondary, skills.utility, skills.special })
            {
                text.AppendLine($"  {slot.skillFamily.name}: " + string.Join(", ", slot.skillFamily.variants.Select(v =>
                    v.skillDef.skillName + (v.unlockableDef ? " (unlocked by " + v.unlockableDef.cachedName + ")" : ""))));
            }
            ModelSkinController skins = body.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>();
            text.AppendLine("  Skins: " + string.Join(", ", skins.skins.Select(s => Language.GetString(s.nameToken))));
        }
        // The form's settings come from CursedSealContent.definition, not from the content pack.
        FormDefinition form = CursedSealContent.definition;
        text.AppendLine($"Form {Language.GetString(form.nameToken)}: key {form.key.Value}, gauge {form.gaugeMax}, enters at {form.enterThreshold}, skills "
            + string.Join(", ", new[] { form.primary, form.secondary, form.utility, form.special }.Select(s => s.skillName)));
        text.AppendLine("Bodies: " + string.Join(", ", pack.bodyPrefabs.Select(b => b.name)));
        foreach (GameObject master in pack.masterPrefabs)
        {
            text.AppendLine($"Master {master.name}: drivers " + string.Join(", ", master.GetComponents<AISkillDriver>().Select(d => d.customName)));
        }
        text.AppendLine($"States: {pack.entityStateTypes.Length}; skill defs: {pack.skillDefs.Length}");
        text.AppendLine("Buffs: " + string.Join(", ", pack.buffDefs.Select(b => b.name)));
        text.AppendLine("Items: " + string.Join(", ", pack.itemDefs.Select(i => i.name + " (" + Language.GetString(i.nameToken) + ")")));
        text.AppendLine("Unlockables: " + string.Join(", ", pack.unlockableDefs.Select(u => u.cachedName)));
        return text.ToString();
    }

    public static string Describe(CharacterBody body, bool machines)
    {
        // Unity's null test is also true for a destroyed body, such as a killed enemy or a spawn
        // that produced no body.
        if (!body) return "(gone)";
        // A body without a CharacterMotor reports zero velocity.
        Vector3 at = body.transform.position, velocity = body.characterMotor ? body.characterMotor.velocity : Vector3.zero;
        StringBuilder text = new StringBuilder($"{body.name} [{body.teamComponent.teamIndex}] {body.healthComponent.health:0.##}/{body.healthComponent.fullHealth:0.##} HP, speed {body.moveSpeed:0.##}, {body.maxJumpCount} jumps, "
            + $"at ({at.x:0.##}, {at.y:0.##}, {at.z:0.##}) moving ({velocity.x:0.##}, {velocity.y:0.##}, {velocity.z:0.##})");
        // Walks every buff index in the catalog and appends only nonzero stacks as name, then x
        // and the count.
        for (int i = 0; i < BuffCatalog.buffCount; i++)
        {
            int count = body.GetBuffCount((BuffIndex)i);
            if (count > 0) text.Append($" {BuffCatalog.GetBuffDef((BuffIndex)i).name}x{count}");
        }
        foreach (EntityStateMachine machine in body.GetComponents<EntityStateMachine>())
        {
            // With machines false, machines in Idle are hidden; a machine with no state prints an
            // empty type name.
            if (machines || !(machine.state is Idle)) text.Append($" {machine.customName}:{machine.state?.GetType().Name}");
        }
        // What the model's animator plays, layer by layer.
        Animator animator = body.modelLocator && body.modelLocator.modelTransform ? body.modelLocator.modelTransform.GetComponent<Animator>() : null;
        if (animator) text.Append(string.Concat(animator.playing.Select(layer => $" [{layer.Key}: {layer.Value}]")));
        // A player's gold, the team's experience and the items held.
        CharacterMaster master = body.master;
        // Gold, experience and items are shown only for player-controlled masters, so enemies and
        // allies skip them.
        if (master && master.playerCharacterMasterController)
        {
            text.Append($", {master.money} gold, {TeamManager.instance.GetTeamExperience(master.teamIndex)} xp");
            for (int i = 0; i < ItemCatalog.itemCount; i++)
            {
                int count = master.inventory.GetItemCount(ItemCatalog.GetItemDef((ItemIndex)i));
                if (count > 0) text.Append($" {ItemCatalog.GetItemDef((ItemIndex)i).name}x{count}");
            }
        }
        return text.ToString();
    }

    // KizunaMod's rival roster brings the rival in, 20 m ahead of the player.
    [ConCommand(commandName = "spawn_rival", helpText = "spawn_rival <id>")]
    static void SpawnRival(ConCommandArgs args)
    {
        // The offset follows the full aim, vertical part included, unlike SpawnEnemy, which
        // flattens it; a missing rival is reported by the line below, not thrown.
        CharacterBody rival = KizunaRivals.Spawn(args.GetArgString(0), player.footPosition + player.inputBank.aimDirection * 20f);
        World.Step();
        Debug.Log(rival ? "Rival " + rival.name + " in " + Describe(rival, true) : "No rival " + args.GetArgString(0));
    }

    // An enemy of any master the game serves (a Lemurian by default), the given metres ahead of the player.
    [ConCommand(commandName = "spawn_enemy", helpText = "spawn_enemy <metres ahead> [master name]")]
    static void SpawnEnemy(ConCommandArgs args)
    {
        // The metres come first and the master name second, the reverse of spawn_rival's single
        // id.
        CharacterBody enemy = SpawnEnemy(args.GetArgFloat(0), args.Count > 1 ? args.GetArgString(1) : "LemurianMaster");
        World.Step();
        Debug.Log("Enemy " + Describe(enemy, false));
    }

    public static CharacterBody SpawnEnemy(float ahead, string masterName = "LemurianMaster")
    {
        Vector3 forward = player.inputBank.aimDirection;
        // The master is looked up in the catalog first, then under the legacy resources path. The
        // aim is flattened to the ground plane, so looking up or down doesn't lift or sink the
        // spawn: aim (0, 1, 1) with 10 metres gives the offset (0, 0, 10). Straight up normalizes
        // to zero, so the enemy lands at the player's feet.
        CharacterMaster master = new MasterSummon
        {
            masterPrefab = MasterCatalog.FindMasterPrefab(masterName) ?? LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/" + masterName),
            position = player.footPosition + new Vector3(forward.x, 0f, forward.z).normalized * ahead,
            rotation = Quaternion.identity,
            teamIndexOverride = TeamIndex.Monster,
        }.Perform();
        // GetBody can give no body; Describe prints "(gone)" for that.
        return master.GetBody();
    }

    // A player's press of a skill button, held for the given seconds (one tick by default).
    [ConCommand(commandName = "press", helpText = "press <primary|secondary|utility|special|jump|sprint> [seconds held]")]
    static void Press(ConCommandArgs args)
    {
        // The button name goes to Hold unchanged, and the held seconds default to 0.
        player.inputBank.Hold(args.GetArgString(0), args.Count > 1 ? args.GetArgFloat(1) : 0f);
        World.Step();
        Debug.Log(Describe(player, false));
    }

    // A keyboard key pressed for one tick, e.g. the form key X.
    [ConCommand(commandName = "key", helpText = "key <name>")]
    static void Key(ConCommandArgs args)
    {
        // Enum.Parse ignores case, so "x" and "X" both give KeyCode.X; an unknown name throws
        // ArgumentException before any tick.
        KeyboardShortcut.Press((KeyCode)Enum.Parse(typeof(KeyCode), args.GetArgString(0), true));
        World.Step();
        Debug.Log(Describe(player, false));
    }

    // The player's aim, held until changed.
    [ConCommand(commandName = "aim", helpText = "aim <x> <y> <z>")]
    static void Aim(ConCommandArgs args)
    {
        player.inputBank.aimDirection = new Vector3(args.GetArgFloat(0), args.GetArgFloat(1), args.GetArgFloat(2));
    }

    // The movement stick, held until changed; move 0 0 0 lets go.
    [ConCommand(commandName = "move", helpText = "move <x> <y> <z>")]
    static void Move(ConCommandArgs args)
    {
        player.inputBank.moveVector = new Vector3(args.GetArgFloat(0), args.GetArgFloat(1), args.GetArgFloat(2));
    }

    // An item picked up by the player.
    [ConCommand(commandName = "give", helpText = "give <item name> [count]")]
    static void Give(ConCommandArgs args)
    {
        // Items are found by their catalog name; an unknown one throws before anything is given.
        ItemIndex item = ItemCatalog.FindItemIndex(args.GetArgString(0));
        if (item == ItemIndex.None) throw new ConCommandException("No item " + args.GetArgString(0));
        // The count defaults to 1.
        player.master.inventory.GiveItem(ItemCatalog.GetItemDef(item), args.Count > 1 ? args.GetArgInt(1) : 1);
        World.Step();
        Debug.Log(Describe(player, false));
    }

    // The world runs on.
    [ConCommand(commandName = "tick", helpText = "tick <seconds>")]
    static void Tick(ConCommandArgs args)
    {
        // Unlike the other commands, this logs no body state; Submit's Report still lists the
        // sounds, chat and achievements produced.
        World.Tick(args.GetArgFloat(0));
    }

    [ConCommand(commandName = "bodies", helpText = "bodies")]
    static void Bodies(ConCommandArgs args)
    {
        // Lists every live body (player, allies, rivals and enemies), each with only its non-Idle
        // state machines.
        foreach (CharacterBody body in CharacterBody.readOnlyInstancesList) Debug.Log(Describe(body, false));
    }
}
