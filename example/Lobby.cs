// The hosts' part around a run: the lobby's loadout and difficulty, the language setting, the run's
// end and the teleporter's move to the next stage.
using System;
using System.Linq;
using RoR2;
using UnityEngine;
using GameRun = RoR2.Run;

public static partial class Host
{
    // The lobby's picks for the next run: skill variants and skin.
    public static Loadout loadout = new Loadout();

    static readonly string[] difficultyNames = { "drizzle", "rainstorm", "monsoon" };

    // As the lobby's loadout panel: a skill variant or skin for the next run, by its index in the
    // summary's list; one whose unlockable the profile hasn't unlocked is shown locked and can't be picked.
    [ConCommand(commandName = "loadout", helpText = "loadout <primary|secondary|utility|special|skin> <index>")]
    static void PickLoadout(ConCommandArgs args)
    {
        CharacterBody body = Survivor().bodyPrefab.GetComponent<CharacterBody>();
        string slotName = args.GetArgString(0).ToLowerInvariant();
        int index = args.GetArgInt(1);
        if (slotName == "skin")
        {
            SkinDef[] skins = body.modelLocator.modelTransform.GetComponent<ModelSkinController>().skins;
            if (index < 0 || index >= skins.Length) throw new ConCommandException("No skin " + index);
            Unlocked(skins[index].unlockableDef, skins[index].nameToken);
            loadout.bodyLoadoutManager.SetSkinIndex(body.bodyIndex, (uint)index);
            Debug.Log("Skin for the next run: " + Language.GetString(skins[index].nameToken));
            return;
        }
        SkillLocator skills = body.skillLocator;
        GenericSkill slot = slotName == "primary" ? skills.primary : slotName == "secondary" ? skills.secondary
            : slotName == "utility" ? skills.utility : slotName == "special" ? skills.special
            : throw new ConCommandException("No slot " + slotName);
        if (index < 0 || index >= slot.skillFamily.variants.Length) throw new ConCommandException("No " + slotName + " variant " + index);
        RoR2.Skills.SkillFamily.Variant variant = slot.skillFamily.variants[index];
        Unlocked(variant.unlockableDef, variant.skillDef.skillNameToken);
        loadout.bodyLoadoutManager.SetSkillVariant(body.bodyIndex, Array.IndexOf(body.gameObject.GetComponents<GenericSkill>(), slot), (uint)index);
        Debug.Log($"{slotName} for the next run: " + Language.GetString(variant.skillDef.skillNameToken));
    }

    static void Unlocked(UnlockableDef unlockable, string nameToken)
    {
        if (unlockable && !AchievementManager.unlockedUnlockables.Contains(unlockable.cachedName))
        {
            throw new ConCommandException(Language.GetString(nameToken) + " is locked (" + unlockable.cachedName + " not yet earned)");
        }
    }

    // The lobby starts a new run on the given difficulty, with its loadout; the current run ends.
    [ConCommand(commandName = "new_run", helpText = "new_run [drizzle|rainstorm|monsoon]")]
    static void NewRun(ConCommandArgs args)
    {
        string difficulty = args.Count > 0 ? args.GetArgString(0).ToLowerInvariant() : "rainstorm";
        int index = Array.IndexOf(difficultyNames, difficulty);
        if (index < 0) throw new ConCommandException("No difficulty " + difficulty);
        StartRun((DifficultyIndex)index);
        SkillLocator skills = player.skillLocator;
        string kit = string.Join(", ", new[] { skills.primary, skills.secondary, skills.utility, skills.special }.Select(s => Language.GetString(s.skillDef.skillNameToken)));
        SkinDef skin = player.modelLocator.modelTransform.GetComponent<ModelSkinController>().skins[player.skinIndex];
        Debug.Log($"New run on {difficulty}: {Language.GetString(player.baseNameToken)}, {Language.GetString(player.subtitleNameToken)}; {kit}; skin {Language.GetString(skin.nameToken)}");
        Debug.Log(Describe(player, true));
    }

    // The game's language setting; texts shown afterwards come in that language.
    [ConCommand(commandName = "language", helpText = "language <en|es-419|es-ES>")]
    static void SetLanguage(ConCommandArgs args)
    {
        string name = args.GetArgString(0);
        if (Language.FindLanguageByName(name) == null) throw new ConCommandException("No language " + name);
        Language.SetCurrentLanguage(name);
        Debug.Log("Language: " + name);
    }

    // The run ends in a win or a loss, as the game's run does.
    [ConCommand(commandName = "game_over", helpText = "game_over <win|lose>")]
    static void GameOver(ConCommandArgs args)
    {
        string result = args.GetArgString(0).ToLowerInvariant();
        GameEndingDef ending = result == "win" ? RoR2Content.GameEndings.MainEnding : result == "lose" ? RoR2Content.GameEndings.StandardLoss
            : throw new ConCommandException("game_over <win|lose>");
        GameRun.instance.BeginGameOver(ending);
        World.Step();
        Debug.Log($"Run over ({result}) on {difficultyNames[(int)GameRun.instance.selectedDifficulty]}");
    }

    // The teleporter: the run moves on to the next stage, where the player spawns anew.
    [ConCommand(commandName = "next_stage", helpText = "next_stage")]
    static void NextStage(ConCommandArgs args)
    {
        GameRun.instance.AdvanceStage();
        player = PlayerCharacterMasterController.instances[0].master.GetBody();
        Debug.Log($"Stage {GameRun.instance.stageClearCount + 1}: " + Describe(player, true));
    }
}
