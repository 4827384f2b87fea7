/*
 * builds every part of the cursed seal form at load and hands it to FormController as one
 * FormDefinition. Init must run first: it binds the form key and creates the buffs and network
 * sounds, then the effects, projectiles, skills and entity states, and only then fills the
 * definition, whose fields copy those references at that moment. AddHooks subscribes the death and
 * stat hooks and starts the HUD, mastery, damage meter and hit stop helpers. After that, the
 * server fills the gauge from kills and from non-primary skills used outside the form, and
 * FormController calls back into the OnServer and OnVisuals methods as the form starts and ends.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using RoR2.Skills;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Bonds;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal
{
    // wires the cursed seal form together: buffs, skills, effects and the
    // hooks that fill the gauge.
    public static class CursedSealContent
    {
        /// <summary>
        /// assigned once at the end of Init; IsHim compares a body's definition against this exact
        /// instance.
        /// </summary>
        public static FormDefinition definition;

        public static BuffDef formBuff;
        public static BuffDef gaugeBuff;
        public static BuffDef exhaustedBuff;
        public static BuffDef wingFuryBuff;

        public static SteppedSkillDef blows;
        public static SkillDef chidori;
        public static SkillDef flap;
        public static SkillDef phoenix;

        public static GameObject auraPrefab;
        public static GameObject chidoriPrefab;
        public static GameObject exhaustionPrefab;
        public static GameObject burstEffect;
        public static GameObject chidoriBurstEffect;
        public static GameObject hitSparkEffect;
        public static GameObject gustEffect;

        public static GameObject airFireProjectile;
        public static GameObject shurikenProjectile;

        public static NetworkSounds clawHitSound;
        public static NetworkSounds chidoriHitSound;
        public static NetworkSounds chidoriBurstSound;
        public static NetworkSounds burstSound;

        /// <summary>
        /// bound in Init with X as its default; the same entry object is stored in the definition.
        /// </summary>
        public static ConfigEntry<KeyboardShortcut> key;

        /// <summary>
        /// set first in Init because CreateSkills loads its icons from this field rather than
        /// taking a parameter.
        /// </summary>
        static AssetBundle bundle;

        public static void Init(AssetBundle assetBundle, string bodyName)
        {
            bundle = assetBundle;

            key = Config.BindAndOptions("Cursed Seal", "Form key", new KeyboardShortcut(KeyCode.X), "The key that wakes the Cursed Seal's second state once its gauge holds a quarter, and puts it back to sleep");

            Color color = new Color(0.5f, 0.25f, 0.85f);
            Sprite icon = assetBundle.LoadAsset<Sprite>("texCursedSealTransformIcon");

            formBuff = Content.CreateAndAddBuff("SasukeShippudenCursedSeal", icon, color, false, false);
            // the form and gauge buffs are marked hidden, so they do not show among the body's
            // buff icons; they act only as state markers for IsTransformed and the definition.
            formBuff.isHidden = true;
            gaugeBuff = Content.CreateAndAddBuff("SasukeShippudenCursedSealGauge", null, color, true, false);
            gaugeBuff.isHidden = true;
            // exhaustedBuff gets its own grey colour; OnServerExit applies it, and
            // OnGetStatCoefficients reads it for the slow and the lost jump.
            exhaustedBuff = Content.CreateAndAddBuff("SasukeShippudenCursedSealExhausted", icon, new Color(0.45f, 0.42f, 0.5f), false, true);
            wingFuryBuff = Content.CreateAndAddBuff("SasukeShippudenWingFury", assetBundle.LoadAsset<Sprite>("texCursedSealFlapIcon"), new Color(1f, 0.5f, 0.15f), false, false);

            clawHitSound = Content.CreateAndAddNetworkSounds(CursedSealSounds.clawHit);
            chidoriHitSound = Content.CreateAndAddNetworkSounds(SasukeSounds.bladeLightningHit);
            chidoriBurstSound = Content.CreateAndAddNetworkSounds(CursedSealSounds.chidoriBurst);
            burstSound = Content.CreateAndAddNetworkSounds(CursedSealSounds.burst);

            // order matters: the definition below copies auraPrefab and the four skill defs when
            // it is built, so effects and skills must exist first, or null would be registered in
            // their place.
            CreateEffects();
            CreateProjectiles();
            CreateSkills();
            AddStates();

            definition = new FormDefinition
            {
                bodyName = bodyName,
                formBuff = formBuff,
                gaugeBuff = gaugeBuff,
                gaugeMax = CursedSealStaticValues.gaugeMax,
                enterThreshold = CursedSealStaticValues.enterThreshold,
                drainPerSecond = CursedSealStaticValues.drainPerSecond,
                drainMultiplier = SasukeKizuna.SealDrain,
                key = key,
                primary = blows,
                secondary = chidori,
                utility = flap,
                special = phoenix,

                formRenderers = SasukeSkins.seal,
                formSkinRenderers = SasukeSkins.SealWorn,
                normalRenderers = SasukeSkins.all,
                skinRenderers = SasukeSkins.Worn,
                animatorParameter = "CursedSeal",
                modelScale = CursedSealStaticValues.modelScale,
                cameraPosition = new Vector3(0f, 0.6f, -12.5f),
                cameraPivotOffset = 1.5f,

                auraPrefab = auraPrefab,
                auraChild = "Chest",

                nameToken = "QUANENIA_SASUKESHIPPUDEN_CURSEDSEAL_NAME",
                descriptionToken = "QUANENIA_SASUKESHIPPUDEN_CURSEDSEAL_DESCRIPTION",
                icon = icon,
                color = color,

                enterState = () => new CursedSealEnter(),
                exitState = () => new CursedSealRevert(),

                onServerEnter = OnServerEnter,
                onServerExit = OnServerExit,
                onServerLeftover = OnServerLeftover,
                onVisuals = OnVisuals
            };
            // registration comes only after every field is set, and FormMastery.Init follows once
            // the definition exists.
            FormController.Register(definition);
            FormMastery.Init();
        }

        /// <summary>
        /// kept apart from Init and called on its own; the damage meter and hit stop predicates
        /// accept any body that FormController has a definition for, not only this form's.
        /// </summary>
        public static void AddHooks()
        {
            GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
            FormHud.Init();
            FormMastery.AddHooks();
            DamageMeter.Init("Sasuke (Shippuden)", body => FormController.DefinitionOf(body) != null);
            // only damage that SasukeDamage.IsHeatBolt recognises gets the tag; everything else
            // returns null.
            DamageMeter.tag = info => SasukeDamage.IsHeatBolt(info) ? "Heat Special" : null;
            DamageMeter.stageNote = Survivors.SasukeShippuden.Components.HeatStats.Report;
            HitStop.Init(body => FormController.DefinitionOf(body) != null);
        }

        // both read false until Init has made the buffs.
        public static bool IsTransformed(CharacterBody body)
        {
            return body && formBuff && body.HasBuff(formBuff);
        }

        public static bool IsExhausted(CharacterBody body)
        {
            return body && exhaustedBuff && body.HasBuff(exhaustedBuff);
        }

        static bool IsHim(CharacterBody body)
        {
            return body && FormController.DefinitionOf(body) == definition;
        }

        static void OnServerEnter(CharacterBody body)
        {
            // set on the server as the form starts, so falls taken while transformed deal no
            // damage.
            body.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
            SasukeKizuna.Transformed(body);
        }

        static void OnServerExit(CharacterBody body)
        {
            // the flag stays on while a LaunchFlight component is present, so leaving the form
            // mid-launch does not expose the body to fall damage again.
            if (!body.GetComponent<Components.LaunchFlight>())
                body.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
            var gauge = FormGauge.Of(body);
            // exhaustion follows only a gauge run down to 0.01 or less on a living body; leaving
            // with charge left, dying, or having no FormGauge adds no debuff.
            if (gauge && gauge.value <= 0.01f && body.healthComponent && body.healthComponent.alive)
                body.AddTimedBuff(exhaustedBuff, CursedSealStaticValues.exhaustionDuration);
        }

        // charge left over at sleep turns into heat, at half its worth.
        static void OnServerLeftover(CharacterBody body, float left)
        {
            // left is multiplied by 100 before the per-percent rate, so it is treated as a
            // fraction: 0.4 left becomes 40 times leftoverHeatPerPercent.
            Components.Heat.Add(body, left * 100f * CursedSealStaticValues.leftoverHeatPerPercent);
        }

        static void OnVisuals(CharacterBody body, Transform model, bool on)
        {
            // acts only when switching off and only while the body lives, so a death that ends the
            // form gets no burst; the effect is not transmitted, so each peer that runs this
            // spawns its own.
            if (on || !burstEffect || !body || !body.healthComponent || !body.healthComponent.alive) return;
            EffectManager.SpawnEffect(burstEffect, new EffectData { origin = body.corePosition, scale = 1.5f }, false);
        }

        // while exhausted: slowed, and one jump fewer.
        static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (!IsExhausted(sender)) return;
            // both changes apply only when stats are recalculated with the buff present; after it
            // expires, the next recalculation restores speed and the jump.
            args.moveSpeedReductionMultAdd += CursedSealStaticValues.exhaustionMoveSlow;
            args.jumpCountAdd -= 1;
        }

        // normal combat earns charge; the form's own skills do not feed it back.
        internal static void OnSkillActivatedServer(CharacterBody body, GenericSkill skill)
        {
            // exhaustion also blocks gain, so the gauge cannot refill until the debuff ends; a
            // body without a skill locator is skipped because the slot lookup needs it.
            if (!NetworkServer.active || !IsHim(body) || !skill || IsTransformed(body) || IsExhausted(body) || !body.skillLocator) return;
            SkillSlot slot = body.skillLocator.FindSkillSlot(skill);
            // primary is left out, so only secondary, utility and special uses add gaugePerJutsu;
            // a skill found in no slot adds nothing.
            if (slot != SkillSlot.Secondary && slot != SkillSlot.Utility && slot != SkillSlot.Special) return;
            FormGauge.Add(body, CursedSealStaticValues.gaugePerJutsu);
        }

        static void OnCharacterDeath(DamageReport report)
        {
            // kills count only on the server, only for this form's attacker and not while
            // exhausted; kills made while transformed still add.
            if (!NetworkServer.active || report == null || !IsHim(report.attackerBody) || IsExhausted(report.attackerBody)) return;
            CharacterBody victim = report.victimBody;
            // bosses and champions are checked before elites, so an elite boss gets
            // gaugePerBossKill; a plain kill, or a report with no victim body, gets gaugePerKill.
            float amount = victim && (victim.isChampion || victim.isBoss) ? CursedSealStaticValues.gaugePerBossKill : victim && victim.isElite ? CursedSealStaticValues.gaugePerEliteKill : CursedSealStaticValues.gaugePerKill;
            FormGauge.Add(report.attackerBody, amount);
        }

        static void CreateSkills()
        {
            string prefix = "QUANENIA_SASUKESHIPPUDEN_";

            blows = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo(
                "SasukeShippudenSealBlows",
                prefix + "CURSEDSEAL_BLOWS_NAME",
                prefix + "CURSEDSEAL_BLOWS_DESCRIPTION",
                bundle.LoadAsset<Sprite>("texCursedSealBlowsIcon"),
                new EntityStates.SerializableEntityStateType(typeof(SealPrimary)),
                "Weapon",
                true));
            // a four-step string with a 0.6 second grace, set on the def after CreateSkillDef
            // returns it.
            blows.stepCount = 4;
            blows.stepGraceDuration = 0.6f;

            // runs on the Body state machine, unlike blows and phoenix on Weapon, so it takes over
            // the body's main state while it runs.
            chidori = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "SasukeShippudenSealChidori",
                skillNameToken = prefix + "CURSEDSEAL_CHIDORI_NAME",
                skillDescriptionToken = prefix + "CURSEDSEAL_CHIDORI_DESCRIPTION",
                skillIcon = bundle.LoadAsset<Sprite>("texCursedSealChidoriIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(SealChidoriGather)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = CursedSealStaticValues.chidoriCooldown,
                baseMaxStock = 1,
                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });

            // uses PrioritySkill, a higher interrupt priority than the other three, and holds
            // flapCharges stocks that return one per flapCooldown; isCombatSkill false means using
            // it does not count as combat.
            flap = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "SasukeShippudenSealFlap",
                skillNameToken = prefix + "CURSEDSEAL_FLAP_NAME",
                skillDescriptionToken = prefix + "CURSEDSEAL_FLAP_DESCRIPTION",
                skillIcon = bundle.LoadAsset<Sprite>("texCursedSealFlapIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(SealFlap)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.PrioritySkill,
                baseRechargeInterval = CursedSealStaticValues.flapCooldown,
                baseMaxStock = CursedSealStaticValues.flapCharges,
                rechargeStock = 1,
                isCombatSkill = false,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });

            phoenix = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "SasukeShippudenSealPhoenix",
                skillNameToken = prefix + "CURSEDSEAL_PHOENIX_NAME",
                skillDescriptionToken = prefix + "CURSEDSEAL_PHOENIX_DESCRIPTION",
                skillIcon = bundle.LoadAsset<Sprite>("texCursedSealPhoenixIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(SealPhoenix)),
                activationStateMachineName = "Weapon",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = CursedSealStaticValues.phoenixCooldown,
                baseMaxStock = 1,
                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });
        }

        /// <summary>
        /// also registers SealStrike, SealAirClaw, SealAirFire and SealChidoriRush, which no skill
        /// def here names as its activation state.
        /// </summary>
        static void AddStates()
        {
            Content.AddEntityState(typeof(CursedSealEnter));
            Content.AddEntityState(typeof(CursedSealRevert));
            Content.AddEntityState(typeof(SealPrimary));
            Content.AddEntityState(typeof(SealStrike));
            Content.AddEntityState(typeof(SealAirClaw));
            Content.AddEntityState(typeof(SealAirFire));
            Content.AddEntityState(typeof(SealChidoriGather));
            Content.AddEntityState(typeof(SealChidoriRush));
            Content.AddEntityState(typeof(SealFlap));
            Content.AddEntityState(typeof(SealPhoenix));
        }

        static void CreateEffects()
        {
            auraPrefab = SasukeAssets.LoadPrefab("CursedSealAura");
            chidoriPrefab = SasukeAssets.LoadPrefab("CursedSealChidori");
            // arcs are attached to the loaded prefabs themselves; the burst effect gets different
            // arc settings from the chidori prefab.
            SasukeAssets.AddArcs(chidoriPrefab, Survivors.SasukeShippuden.Components.LightningArcs.Shape.Sphere,
                4, 0.45f, 1f, 0.04f, -1f, SasukeAssets.darkArcMaterial);
            exhaustionPrefab = SasukeAssets.LoadPrefab("CursedSealExhaustion");
            burstEffect = SasukeAssets.LoadScaledEffect("CursedSealBurst", 2f);
            chidoriBurstEffect = SasukeAssets.LoadScaledEffect("CursedSealChidoriBurst", 1.5f);
            SasukeAssets.AddArcs(chidoriBurstEffect, Survivors.SasukeShippuden.Components.LightningArcs.Shape.Sphere,
                7, 0.6f, 1.15f, 0.07f, 0.3f, SasukeAssets.darkArcMaterial);
            hitSparkEffect = SasukeAssets.LoadEffect("CursedSealHitSpark");
            gustEffect = SasukeAssets.LoadEffect("CursedSealGust");
        }

        static void CreateProjectiles()
        {
            GameObject fireballGhost = SasukeAssets.Ghost("SasukeShippudenFireball", "CursedSealFireballGhost", 1f,
                "Wake", "Embers");
            // takes its radius and speed from CursedSealStaticValues and deals primary-typed
            // damage.
            airFireProjectile = SasukeAssets.CreateFireProjectile("CursedSealFireballProjectile", fireballGhost, CursedSealStaticValues.airFireRadius, CursedSealStaticValues.airFireSpeed, 1.5f, DamageTypeCombo.GenericPrimary, 0.6f, false);

            GameObject shurikenGhost = SasukeAssets.Ghost("CursedSealShuriken", "CursedSealShurikenGhost", 1f);
            // the shuriken reuses the same builder with special-typed damage; the setup below runs
            // only if the builder returned an object.
            shurikenProjectile = SasukeAssets.CreateFireProjectile("CursedSealShurikenProjectile", shurikenGhost, CursedSealStaticValues.phoenixRadius, CursedSealStaticValues.phoenixSpeed, 1.2272727f, DamageTypeCombo.GenericSpecial, 0.4f, false);
            if (shurikenProjectile)
            {
                var simple = shurikenProjectile.GetComponent<RoR2.Projectile.ProjectileSimple>();
                // updateAfterFiring keeps ProjectileSimple pushing the projectile along its
                // current facing, so turns made by the steer component change its path.
                if (simple) simple.updateAfterFiring = true;
                // forward reach plus a wide cone, so the ring curves onto a
                // passing target.
                if (!shurikenProjectile.GetComponent<RoR2.Projectile.ProjectileTargetComponent>())
                    shurikenProjectile.AddComponent<RoR2.Projectile.ProjectileTargetComponent>();
                // each component is added only when the prefab lacks it, so no duplicates stack;
                // the steer turns at up to 360 degrees per second toward whatever target the
                // finder sets.
                var steer = shurikenProjectile.GetComponent<RoR2.Projectile.ProjectileSteerTowardTarget>();
                if (!steer) steer = shurikenProjectile.AddComponent<RoR2.Projectile.ProjectileSteerTowardTarget>();
                steer.rotationSpeed = 360f;
                // the finder searches every 0.2 seconds, but only while it has no target; it may
                // drop a target and skips line-of-sight checks, and its infinite altitude
                // tolerance accepts fliers at any height.
                var finder = shurikenProjectile.GetComponent<RoR2.Projectile.ProjectileDirectionalTargetFinder>();
                if (!finder) finder = shurikenProjectile.AddComponent<RoR2.Projectile.ProjectileDirectionalTargetFinder>();
                finder.lookRange = CursedSealStaticValues.phoenixRange;
                finder.lookCone = 60f;
                finder.targetSearchInterval = 0.2f;
                finder.onlySearchIfNoTarget = true;
                finder.allowTargetLoss = true;
                finder.testLoS = false;
                finder.ignoreAir = false;
                finder.flierAltitudeTolerance = float.PositiveInfinity;
            }
        }
    }
}
