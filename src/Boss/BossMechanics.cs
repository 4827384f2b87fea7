using System.Collections.Generic;
using EntityStates;
using KizunaMod;
using R2API;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // The Cursed Seal's bar, shown over the boss's own bar as a guard bar, and the struck wings.
    public static class SasukeBossMechanics
    {
        // The names of his wing hurtboxes.
        internal const string wingName = "SasukeBossWingHurtBox";
        public static readonly Color curseColor = new Color(0.58f, 0.22f, 0.95f), levelOneColor = new Color(0.88f, 0.3f, 1f), wingColor = new Color(0.78f, 0.66f, 1f);
        public static readonly Color blackChidori = new Color(0.42f, 0.08f, 0.75f);

        public static BuffDef curseBuff, downBuff; // On him while the seal is up; on him while he is down.

        public static void Init()
        {
            // The seal and down states are kept as hidden buffs, which Cursed and Down read back.
            curseBuff = Content.CreateAndAddBuff("SasukeShippudenBossCurse", null, curseColor, false, false);
            curseBuff.isHidden = true;
            downBuff = Content.CreateAndAddBuff("SasukeShippudenBossDown", null, wingColor, false, false);
            downBuff.isHidden = true;
            // Each call adds another handler, so Init must run only once.
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
        }

        // The boss's body: the wing hurtboxes, then the seal, the wings and the seal's look.
        public static void Setup(GameObject bodyPrefab)
        {
            AddWingHurtBoxes(bodyPrefab);
            bodyPrefab.AddComponent<SasukeBossCurse>();
            bodyPrefab.AddComponent<SasukeBossWings>();
            bodyPrefab.AddComponent<SasukeBossCurseLook>();
        }

        public static bool Cursed(CharacterBody body) { return body && curseBuff && body.HasBuff(curseBuff); }
        public static bool Down(CharacterBody body) { return body && downBuff && body.HasBuff(downBuff); }
        public static void SetCurse(CharacterBody body, bool on) { SetBuff(body, curseBuff, on); }
        public static void SetDown(CharacterBody body, bool on) { SetBuff(body, downBuff, on); }

        private static void SetBuff(CharacterBody body, BuffDef buff, bool on)
        {
            // Server only; the buff is added only if absent and removed only if present, so a
            // repeated call changes nothing.
            if (!NetworkServer.active || !body || !buff) return;
            if (on && !body.HasBuff(buff)) body.AddBuff(buff);
            else if (!on && body.HasBuff(buff)) body.RemoveBuff(buff);
        }

        // The seal's bar grows with the hits he lands on players.
        private static void OnServerDamageDealt(DamageReport report)
        {
            if (report == null || report.damageDealt <= 0f || !SasukeBoss.IsBoss(report.attackerBody) || !report.victimBody) return;
            // Damage with the DoT bit (26) set in its damage type never fills the bar.
            if (report.damageInfo != null && (report.damageInfo.damageType.damageType & DamageType.DoT) != 0) return;
            // Victims with no team component count, as well as players.
            if (report.victimBody.teamComponent && report.victimBody.teamComponent.teamIndex != TeamIndex.Player) return;
            SasukeBossCurse curse = report.attackerBody.GetComponent<SasukeBossCurse>();
            if (curse) curse.Landed();
        }

        // His own HurtBoxGroup gets two boxes per wing spot, disabled until they are used.
        private static void AddWingHurtBoxes(GameObject bodyPrefab)
        {
            ModelLocator locator = bodyPrefab.GetComponent<ModelLocator>();
            Transform model = locator ? locator.modelTransform : null;
            HurtBoxGroup group = model ? model.GetComponent<HurtBoxGroup>() : null;
            HealthComponent health = bodyPrefab.GetComponent<HealthComponent>();
            if (!model || !group || !health)
            {
                Log.Error("the Sasuke rival: no hurtbox group on his model, his wings can't be struck");
                return;
            }
            // Existing boxes keep their places at the front; a null array counts as empty.
            List<HurtBox> boxes = new List<HurtBox>(group.hurtBoxes ?? new HurtBox[0]);
            // Two boxes per wing spot, so three spots give six, each with its collider and box
            // off.
            for (int i = 0; i < 2 * SasukeBossValues.wingSpots.Length; i++)
            {
                GameObject wing = new GameObject(wingName + i);
                wing.transform.SetParent(model, false);
                wing.layer = LayerIndex.entityPrecise.intVal;
                SphereCollider collider = wing.AddComponent<SphereCollider>();
                collider.radius = 1f;
                collider.enabled = false;
                HurtBox box = wing.AddComponent<HurtBox>();
                box.healthComponent = health;
                box.hurtBoxGroup = group;
                box.isBullseye = false;
                box.isSniperTarget = true;
                box.damageModifier = HurtBox.DamageModifier.Normal;
                box.enabled = false;
                boxes.Add(box);
            }
            // Every box is renumbered so indexInGroup matches its place in the new array.
            for (int i = 0; i < boxes.Count; i++) boxes[i].indexInGroup = (short)i;
            group.hurtBoxes = boxes.ToArray();
        }

        // Tints every renderer, particle system and light under the instance to the black Chidori colour, keeping each colour's brightness.
        internal static void Blacken(GameObject instance)
        {
            if (!instance) return;
            foreach (Renderer renderer in instance.GetComponentsInChildren<Renderer>(true))
            {
                // materials hands back this renderer's own instances, and the edited array must be
                // assigned back for the change to hold.
                Material[] mats = renderer.materials;
                foreach (Material mat in mats)
                {
                    if (!mat) continue;
                    foreach (string prop in new[] { "_TintColor", "_Color", "_EmissionColor" })
                    {
                        if (!mat.HasProperty(prop)) continue;
                        Color c = mat.GetColor(prop);
                        // The scale is at least 1, so colours up to full brightness become exactly
                        // the black Chidori colour, while HDR colours keep their strength: (2, 1,
                        // 0.5) scales it by 2 to (0.84, 0.16, 1.5). Alpha is kept.
                        float max = Mathf.Max(1f, Mathf.Max(c.r, Mathf.Max(c.g, c.b)));
                        mat.SetColor(prop, new Color(blackChidori.r * max, blackChidori.g * max, blackChidori.b * max, c.a));
                    }
                }
                renderer.materials = mats;
            }
            foreach (ParticleSystem particle in instance.GetComponentsInChildren<ParticleSystem>(true))
            {
                ParticleSystem.MainModule main = particle.main;
                main.startColor = new ParticleSystem.MinMaxGradient(blackChidori, new Color(0.15f, 0.02f, 0.3f));
            }
            foreach (Light light in instance.GetComponentsInChildren<Light>(true)) light.color = blackChidori;
        }

        // The dev commands:

        // ssboss_curse [share]: sets the seal's bar, then reports where it is.
        [ConCommand(commandName = "ssboss_curse", flags = ConVarFlags.ExecuteOnServer, helpText = "Sasuke boss dev: ssboss_curse [share] = the Cursed Seal's bar set to that share (1: Level One now); none: where it is")]
        private static void CCCurse(ConCommandArgs args)
        {
            foreach (CharacterBody body in new List<CharacterBody>(CharacterBody.readOnlyInstancesList))
            {
                SasukeBossCurse curse = SasukeBoss.IsBoss(body) ? body.GetComponent<SasukeBossCurse>() : null;
                if (!curse) continue;
                // With no argument it only reports; LabSet clamps the share to 0–1 and ignores it
                // during Level One or a pending burn.
                if (args.Count > 0) curse.LabSet(args.GetArgFloat(0));
                Debug.Log("[SasukeShippuden] the seal: " + curse.Report());
            }
        }

        // ssboss_lie <share> [take]: the take he stays in once crashed, and how far into it.
        [ConCommand(commandName = "ssboss_lie", flags = ConVarFlags.ExecuteOnServer, helpText = "Sasuke boss dev: ssboss_lie <share> [take] = the take he stays in once crashed (Land by default: the seal's landing) and how far into it (0.5)")]
        private static void CCLie(ConCommandArgs args)
        {
            if (args.Count > 0) BossCrash.lieShare = args.GetArgFloat(0);
            if (args.Count > 1) BossCrash.lieTake = args[1];
            Debug.Log("[SasukeShippuden] he lies at " + BossCrash.lieShare.ToString("0.00") + " of " + BossCrash.lieTake);
        }

        // ssboss_wing [share]: a blow on the rival's wings of that share of his bar.
        [ConCommand(commandName = "ssboss_wing", flags = ConVarFlags.ExecuteOnServer, helpText = "Sasuke boss dev: ssboss_wing [share] = a blow on the rival's wings from the first player, that share of his bar (0.03 by default), shown or not; 0: where they are")]
        private static void CCWing(ConCommandArgs args)
        {
            // With no argument the blow is 0.03 of his bar.
            float share = args.Count > 0 ? args.GetArgFloat(0) : 0.03f;
            foreach (CharacterBody body in new List<CharacterBody>(CharacterBody.readOnlyInstancesList))
            {
                SasukeBossWings wings = SasukeBoss.IsBoss(body) ? body.GetComponent<SasukeBossWings>() : null;
                if (wings) wings.LabStrike(share);
            }
        }
    }

    // The Cursed Seal: a bar that fills over time and with his landed hits during the first phase. Full, it sends him into Level One for eight seconds,
    // after which the seal burns him and he goes down. Hits taken while he winds up a jutsu drain the bar; while he is down, hits land harder.
    public class SasukeBossCurse : MonoBehaviour, IOnIncomingDamageServerReceiver
    {
        private CharacterBody body;
        private KizunaRivalBoss rival;
        private EntityStateMachine machine;
        private float meter;
        private bool cursed, burnDue;
        private bool shown;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            rival = GetComponent<KizunaRivalBoss>();
        }

        // The first phase, alive, and no changeover running.
        private bool FirstBar { get { return rival && rival.phase == 1 && !rival.changing && body && body.healthComponent && body.healthComponent.alive; } }

        internal bool LevelOne { get { return cursed; } }

        private void FixedUpdate()
        {
            // Server only; the Body machine is looked up each tick until it is found.
            if (!NetworkServer.active || !body || !rival) return;
            if (!machine) machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            // Set every tick so it returns to 1 as soon as he is no longer down.
            rival.paceBoost = SasukeBossMechanics.Down(body) ? 2.5f : 1f;
            // Outside the first phase everything resets: Level One ends, the bar empties, no burn
            // is owed and the bar is hidden.
            if (!FirstBar)
            {
                if (cursed) EndCurse();
                meter = 0f;
                burnDue = false;
                Hide();
                return;
            }
            float now = Time.fixedTime;
            if (cursed)
            {
                // The guard bar counts Level One down; cursedUntil includes the 0.8 s rise, so the
                // bar stays full for 0.8 s and then drains over 8 s.
                rival.SetGuard(Mathf.Clamp01((cursedUntil - now) / 8f), SasukeBossMechanics.levelOneColor);
                shown = true;
                if (now >= cursedUntil) { EndCurse(); burnDue = true; } // Level One ends: the burn follows.
                return;
            }
            if (burnDue)
            {
                rival.SetGuard(0f, SasukeBossMechanics.curseColor);
                shown = true;
                // The burn waits until he is in his main state with nothing pending, so it never
                // cuts into an attack.
                if (machine && machine.IsInMainState() && !machine.HasPendingState())
                {
                    burnDue = false;
                    machine.SetNextState(new BossCurseBurn());
                    Log.Info("the Sasuke rival's seal burns him: he's down");
                }
                return;
            }
            if (SasukeBossMechanics.Down(body)) { rival.SetGuard(0f, SasukeBossMechanics.curseColor); shown = true; return; } // The bar doesn't fill while he is down.
            // From empty the bar fills in 45 s by time alone; a landed hit adds 0.06, worth 2.7 s
            // of filling.
            meter = Mathf.Min(1f, meter + Time.fixedDeltaTime / 45f);
            rival.SetGuard(meter, SasukeBossMechanics.curseColor);
            shown = true;
            // A full bar waits at 1 until the machine is idle in its main state.
            if (meter >= 1f && machine && machine.IsInMainState() && !machine.HasPendingState()) Wake();
        }

        // The seal is full: Level One.
        private void Wake()
        {
            meter = 0f;
            cursed = true;
            // 0.8 s for the rise, then 8 s of Level One.
            cursedUntil = Time.fixedTime + 0.8f + 8f;
            SasukeBossMechanics.SetCurse(body, true);
            if (machine) machine.SetNextState(new BossCurseRise());
            SasukeBossBrain brain = GetComponent<SasukeBossBrain>();
            if (brain) brain.Unleash();
            Log.Info("the Sasuke rival's seal is full: Level One");
        }

        private void EndCurse()
        {
            cursed = false;
            SasukeBossMechanics.SetCurse(body, false);
        }

        private void Hide()
        {
            // shown makes the hide value of -1 go out once, not every tick.
            if (!shown) return;
            shown = false;
            rival.SetGuard(-1f, SasukeBossMechanics.curseColor);
        }

        internal void Landed()
        {
            // At most one fill per 0.6 s, and none during Level One or while a burn is due.
            if (!FirstBar || cursed || burnDue || Time.fixedTime - lastBlow < 0.6f) return;
            lastBlow = Time.fixedTime;
            meter = Mathf.Min(1f, meter + 0.06f);
        }

        // The states whose jutsu is readable while it winds up.
        private bool WindingUp()
        {
            EntityState state = machine ? machine.state : null;
            if (state is BossGokakyu burning) return burning.WindingUp;
            if (state is BossKaton fire) return fire.WindingUp;
            return state is BossChidoriCharge charging && charging.WindingUp;
        }

        // A hit that lands while a jutsu is winding up drains the bar by its share of four percent of his health.
        public void OnIncomingDamageServer(DamageInfo info)
        {
            if (info == null || info.rejected || !body || !rival || rival.changing || info.damage <= 0f) return;
            // The 1.5 multiplier applies in any phase outside a changeover and skips the drain.
            if (SasukeBossMechanics.Down(body)) { info.damage *= 1.5f; return; } // Down: hits land harder.
            if (!FirstBar || cursed || burnDue || !WindingUp()) return;
            // One notch is 4% of full health and empties the whole bar: with 5000 health a 50 hit
            // drains 0.25. The divisor is kept at 1 or more.
            float notches = info.damage / Mathf.Max(1f, body.healthComponent.fullHealth * 0.04f);
            meter = Mathf.Max(0f, meter - notches);
            // Sparks at most every 0.15 s and logs at most every 0.5 s, however many hits come in.
            if (Time.fixedTime - lastSpark >= 0.15f)
            {
                lastSpark = Time.fixedTime;
                if (CursedSealContent.burstEffect)
                    EffectManager.SpawnEffect(CursedSealContent.burstEffect, new EffectData { origin = info.position != Vector3.zero ? info.position : body.corePosition, scale = 1.2f }, true);
            }
            if (Time.fixedTime - lastLog >= 0.5f) { lastLog = Time.fixedTime; Log.Info("the Sasuke rival's wind-up struck: the seal down to " + meter.ToString("0.00")); }
        }

        // The seal's dev surface:
        internal void LabSet(float share)
        {
            if (!NetworkServer.active || cursed || burnDue) return;
            meter = Mathf.Clamp01(share);
        }

        internal string Report()
        {
            return meter.ToString("0.00") + " full, Level One " + cursed + " (" + Mathf.Max(0f, cursedUntil - Time.fixedTime).ToString("0.0") + " s left), burn due " + burnDue + ", down " + SasukeBossMechanics.Down(body) + ", winding up " + WindingUp() + ", state " + (machine && machine.state != null ? machine.state.GetType().Name : "none");
        }

        /// <summary>
        /// The start values let the first blow, spark and log pass their gap checks at once.
        /// </summary>
        private float cursedUntil = -1f; // When Level One ends.
        private float lastBlow = -10f;
        private float lastSpark = -10f, lastLog = -10f;
    }
}
