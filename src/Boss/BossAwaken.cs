/*
 * Scripts the rival boss's cursed-seal awakening and its death, plus a component that shows the
 * sealed look. BossAwaken runs a fixed timeline off fixedAge: it seals the body, bursts outward,
 * rises, then descends near its target and hands over to BossSealMain on the authority. During the
 * burst the server either throws player-side foes onto the river or pushes nearby ones back.
 * BossDeath plays a timed kneel-and-leave sequence that differs by whether the boss was sealed,
 * and only the server destroys the body. Both states call SasukeBossLook.ShowNow, whose timed
 * window lets the look change ahead of the seal flag that SasukeBoss.SetSeal writes and
 * SasukeBoss.IsSealed reads.
 */
using System.Collections.Generic;
using EntityStates;
using KizunaMod;
using RoR2;
using RoR2.Networking;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss {
    public class BossAwaken : BossState {
        /// <summary>
        /// The burst follows the seal by 1.2 × 1/6 = 0.2 s, while the rise starts a full 1.2 s
        /// after the seal; counted from entry, the seal comes at 1.4 s, the burst at 1.6 s and the
        /// rise at 2.6 s.
        /// </summary>
        const float burstShare = 1f / 6f;
        /// <summary>
        /// rise is the climb's length in seconds, and riseHeight is how far above the starting feet
        /// the boss ends up.
        /// </summary>
        const float rise = 0.6f;
        const float riseHeight = 9f;

        /// <summary>
        /// Phase flags, each set once and in order, so every step of the timeline fires a single
        /// time even though FixedUpdate keeps checking the thresholds.
        /// </summary>
        bool sealedNow, burst, rising, descending, done;
        float sealedAt, riseAt, descendAt;
        /// <summary>
        /// landing stays Vector3.zero unless Throw records where the aimed body was sent, and Below
        /// treats zero as unset.
        /// </summary>
        Vector3 riseFrom, riseTo, descendTo, landing;
        /// <summary>
        /// Chest aura spawned on entry; Burst fades it and clears the field, and OnExit removes it
        /// if the state ends before the burst.
        /// </summary>
        GameObject aura;

        public override void OnEnter() {
            base.OnEnter();
            Play("CurseSpread", 1.4f, 0.1f, "Land");
            Say(SasukeVoiceLines.Awaken, true);
            Util.PlaySound(SasukeSounds.natureLightning, gameObject);
            var chest = Child("Chest");
            if (CursedSealContent.auraPrefab && chest) {
                aura = Object.Instantiate(CursedSealContent.auraPrefab, chest);
                aura.transform.localPosition = Vector3.zero;
            }
            var grounds = KizunaArena.current;
            if (grounds != null) grounds.Tremble(2.6f);
            KizunaBossCinematic.Play(characterBody, KizunaMod.KizunaBossCinematic.Kind.Awaken, 2f);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            if (!sealedNow && fixedAge >= 1.4f) TakeHim();
            if (sealedNow && !burst && fixedAge - sealedAt >= 1.2f * burstShare) Burst();
            if (burst && !rising && fixedAge - sealedAt >= 1.2f) StartRise();

            // While rising the method returns early, so Hold is skipped; once 0.6 s have passed
            // (3.2 s from entry) the descent target is computed once from Below.
            if (rising && !descending) {
                PlaceFeet(Ease(riseFrom, riseTo, (fixedAge - riseAt) / rise));
                if (fixedAge - riseAt >= rise) {
                    descending = true;
                    descendAt = fixedAge;
                    descendTo = Below();
                }
                return;
            }

            // The descent lasts 1.6 s, landing about 4.8 s after entry, and the boss keeps facing
            // the state's target, or the brain's target when there is none.
            if (descending && !done) {
                var alpha = (fixedAge - descendAt) / 1.6f;
                PlaceFeet(Ease(riseTo, descendTo, alpha));
                var aim = TargetBody ? TargetBody : Brain();
                if (aim) Face(aim.corePosition);
                if (alpha >= 1f) Arrive();
                return;
            }

            // Hold runs only before the rise; after done is set no branch runs, and the boss stays
            // where the last PlaceFeet put it until the state changes.
            if (!rising) Hold();
        }

        /// <summary>
        /// The climb goes straight up from the current feet; only the authority's motor is forced
        /// off the ground for 0.3 s as it begins.
        /// </summary>
        void StartRise() {
            rising = true;
            riseAt = fixedAge;
            riseFrom = characterBody.footPosition;
            riseTo = riseFrom + Vector3.up * riseHeight;
            Release(0.2f);
            Util.PlaySound(CursedSealSounds.flap, gameObject);
            if (isAuthority && characterMotor) characterMotor.Motor.ForceUnground(0.3f);
        }

        /// <summary>
        /// Falls back to the target held by SasukeBossBrain on the same object, and gives null when
        /// the brain or its target is missing.
        /// </summary>
        CharacterBody Brain() {
            var who = GetComponent<SasukeBossBrain>();
            return who ? who.Target : null;
        }

        /// <summary>
        /// Turns the seal flag on and forces the sealed look at once through ShowNow, so the pieces
        /// swap even where the flag has not yet reached Refresh.
        /// </summary>
        void TakeHim() {
            sealedNow = true;
            sealedAt = fixedAge;
            SasukeBoss.SetSeal(characterBody, true);
            SasukeBossLook.ShowNow(gameObject, true);
            Play("SealBurst", 1.2f, 0.05f, "Land");
            Say(SasukeVoiceLines.FormGrunt, false);
        }

        // the outward burst of force
        void Burst() {
            // The cinematic stop, sound and aura fade run on every peer; everything after the
            // NetworkServer check, including effects and knockback, runs only on the server.
            burst = true;
            KizunaBossCinematic.Stop(characterBody);
            Util.PlaySound(CursedSealSounds.burst, gameObject);
            if (aura) {
                // Emission stops but live particles get 1.5 s to fade before the aura object is
                // destroyed.
                foreach (var ps in aura.GetComponentsInChildren<ParticleSystem>())
                    ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                Object.Destroy(aura, 1.5f);
                aura = null;
            }
            if (!NetworkServer.active) return;
            var feet = characterBody.footPosition;
            if (CursedSealContent.burstEffect)
                EffectManager.SpawnEffect(CursedSealContent.burstEffect,
                    new EffectData { origin = characterBody.corePosition, scale = 12f }, true);
            if (CursedSealContent.gustEffect)
                for (int i = 0; i < 8; i++)
                    EffectManager.SpawnEffect(CursedSealContent.gustEffect,
                        new EffectData { origin = feet + Vector3.up * 2f, rotation = Quaternion.Euler(0f, i * 45f, 0f), scale = 4f }, true);
            var arena = KizunaArena.current;
            // With an arena the player side is thrown to the river; without one, bodies in a
            // 12-unit circle around the feet are struck and Sweep pushes foes back.
            if (arena != null) Throw(arena); else {
                BossStrike.Hit(characterBody, body => BossStrike.InCircle(feet, 12f, body, 10f, 6f),
                    3f);
                Sweep();
            }
            BossStrike.Shake(feet, 4f, 0.8f, 150f);
        }

        // players and their minions are thrown off the arena onto the river
        void Throw(KizunaArena arena) {
            var team = GetTeam();
            var aim = TargetBody ? TargetBody : Brain();
            var hit = new List<CharacterBody>();
            // Targets are gathered first and moved in a second pass; a body counts if it is a foe
            // of the boss's team and is player controlled or a minion whose owner master belongs
            // to a player.
            foreach (var body in CharacterBody.readOnlyInstancesList) {
                if (!BossStrike.Foe(body, team)) continue;

                var worker = body.master;
                var owner = worker && worker.minionOwnership != null ? worker.minionOwnership.ownerMaster : null;
                if (body.isPlayerControlled || (owner && owner.playerCharacterMasterController))
                    hit.Add(body);
            }
            foreach (var body in hit) {
                var away = BossStrike.Flat(body.footPosition - arena.center);
                // The heading is the flat offset from the arena center; a body within 1 unit of
                // the center gets a random heading instead of a zero vector.
                away = away.sqrMagnitude > 1f ? away.normalized : Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward;
                // The drop point lies 60 units out from the center along that heading, at river
                // height plus 4, and BossVfx.Ground then finds the ground there.
                var spot = BossVfx.Ground(new Vector3(arena.center.x, arena.riverY, arena.center.z) + away * 60f + Vector3.up * 4f, 6f, 20f);
                if (body.characterMotor) arena.Throw(body, spot);
                else TeleportHelper.TeleportBody(body, spot);
                // Remembering where the aimed body went lets Below bring the boss down beside it
                // on the river.
                if (body == aim) landing = spot;
            }
            if (hit.Count > 0) Chat.SendBroadcastChat(new Chat.SimpleChatMessage { baseToken = SasukeBoss.Token("SWEEP") });
            Log.Info($"the Sasuke rival's wings: {hit.Count} thrown down onto the river");
        }

        // whatever is too close to be thrown is at least forced back
        void Sweep() {
            const float reach = 24f;
            var arena = KizunaArena.current;
            // lift is 24 over the size of gravity, with the divisor floored at 1; for a gravity of
            // 30 it is 0.8.
            float gravity = Mathf.Max(1f, -Physics.gravity.y);
            float lift = 24f / gravity;
            bool swept = false;
            foreach (var body in Foes()) {
                var health = body.healthComponent;
                var motor = body.characterMotor;
                if (!health || !motor) continue;
                var center = arena != null ? arena.center : characterBody.footPosition;
                var away = BossStrike.Flat(body.footPosition - center);
                float distance = away.magnitude;
                // Bodies within 0.5 units of the center get a random flat heading.
                away = distance > 0.5f ? away / distance : Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward;
                float strength;
                bool walkOff = arena != null && arena.OnFloor(body.footPosition, 2f);
                // On the floor, the push grows the nearer a body is to the center: radius 40,
                // distance 30 and lift 0.8 give (40 + 12 − 30) / 0.8 = 27.5, kept between 20 and
                // 60. Off the floor, only bodies within reach get a flat 25, and the rest are
                // skipped.
                if (walkOff) strength = Mathf.Clamp((arena.radius + 12f - distance) / lift, 20f, 60f);
                else if (distance < reach) strength = 25f;
                else continue;
                swept = true;
                // The force is the flat push plus 12 upward, scaled by the motor's mass.
                health.TakeDamageForce((away * strength + Vector3.up * 12f) * motor.mass, true, true);
                // Bodies pushed off the floor also get a Brake centred on the arena at radius plus
                // 3, carrying three quarters of the flat push.
                if (walkOff) BossStrike.Brake.Begin(body, arena.center, arena.radius + 3f, away * strength * 0.75f);
            }
            if (swept) Chat.SendBroadcastChat(new Chat.SimpleChatMessage { baseToken = SasukeBoss.Token("SWEEP") });
        }

        /// <summary>
        /// Picks the ground point from the recorded landing, else the ground under the target, else
        /// the ground under the top of the rise, then steps 6.5 units back toward the boss's side.
        /// Example: riseTo (10, 20, 0) and ground (0, 0, 0) give offset (1, 0, 0) and a result of
        /// (6.5, 1.5, 0).
        /// </summary>
        Vector3 Below() {
            var aim = TargetBody ? TargetBody : Brain();
            Vector3 down = landing != Vector3.zero ? landing : aim ? GroundUnder(aim) : BossVfx.Ground(riseTo, 2f, 200f);
            var offset = BossStrike.Flat(riseTo - down);
            // When the top of the rise is within 1 unit of the ground point horizontally, forward
            // is used.
            offset = offset.sqrMagnitude > 1f ? offset.normalized : Vector3.forward;
            return down + Vector3.up * 1.5f + offset * 6.5f;
        }

        /// <summary>
        /// done is set on every peer so FixedUpdate stops moving the boss; only the authority
        /// starts phase two and makes BossSealMain the main state before switching, so later
        /// returns to main land in the sealed state.
        /// </summary>
        void Arrive() {
            done = true;
            if (!isAuthority) return;
            var boss = GetComponent<KizunaMod.KizunaRivalBoss>();
            if (boss) boss.PhaseTwo();
            outer.mainStateType = new SerializableEntityStateType(typeof(BossSealMain));
            outer.SetNextStateToMain();
        }

        /// <summary>
        /// The aura is destroyed here only if Burst never ran, and the hold is released so an
        /// interrupted awakening leaves nothing held.
        /// </summary>
        public override void OnExit() {
            KizunaBossCinematic.Stop(characterBody);
            if (aura) Object.Destroy(aura);
            Release(0.2f);
            base.OnExit();
        }

        /// <summary>
        /// Only a death-level interrupt can cut the awakening short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() {
            return InterruptPriority.Death;
        }
    }

    /// <summary>
    /// Death sequence on fixedAge thresholds: a sealed boss falls to the ground and an unsealed one
    /// holds in place, then a seal-exit burst at 1 s, a kneel that drops the seal at 1.8 s, a rise
    /// to leave at 3.4 s, and a lightning exit at 3.9 s.
    /// </summary>
    public class BossDeath : BossState {
        bool wasSealed, ended, kneeling, leaving, gone;
        Vector3 from, ground;

        public override void OnEnter() {
            base.OnEnter();
            // The boss counts as sealed if the state's Sealed property or the shown look says so,
            // so a look still inside its ShowNow window picks the sealed variant.
            wasSealed = Sealed || SasukeBossLook.Shown(gameObject);
            from = characterBody.footPosition;
            ground = BossVfx.Ground(from, 2f, 200f);
            if (wasSealed) {
                Play("BossSealDown", 1f, 0.05f, "Land");
                Say(SasukeVoiceLines.FormDeath, true);
            } else {
                Play("DiveLand", 2.4f, 0.05f, "Land");
                Say(SasukeVoiceLines.Death, true);
            }
            if (NetworkServer.active) SasukeBossClouds.Clear(characterBody);
            // Only the authority keeps its motor running; other peers just place the feet.
            if (characterMotor) characterMotor.enabled = isAuthority;
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            // The sealed fall eases in with t squared over one second: at 0.5 s the feet are a
            // quarter of the way down, and at 1 s they are on the ground. Once leaving starts, the
            // feet are no longer pinned.
            if (!leaving) PlaceFeet(wasSealed
                ? Vector3.Lerp(from, ground, Mathf.Clamp01(fixedAge / 1f) * Mathf.Clamp01(fixedAge / 1f))
                : from);
            if (!ended && fixedAge >= 1f) {
                ended = true;
                if (wasSealed) {
                    Play("SealExit", 0.8f, 0.05f, "Land");
                    Util.PlaySound(CursedSealSounds.burst, gameObject);
                    if (CursedSealContent.burstEffect)
                        EffectManager.SpawnEffect(CursedSealContent.burstEffect,
                            new EffectData { origin = characterBody.corePosition, scale = 4f }, false);
                    BossStrike.Shake(ground, 2f, 0.4f, 60f);
                }
                Say(SasukeVoiceLines.AwakenEnd, false);
            }

            // kneels, drops the seal, then leaves
            if (ended && !kneeling && fixedAge >= 1.8f) {
                kneeling = true;
                SasukeBossLook.ShowNow(gameObject, false);
                // The look hides on every peer but only the server clears the flag; while a peer
                // still reads the flag as set, ShowNow's 1.5 s hide window keeps the sealed pieces
                // off.
                if (NetworkServer.active) SasukeBoss.SetSeal(characterBody, false);
                if (wasSealed) Play("DiveLand", 1.6f, 0.15f, "Land");
            }
            if (kneeling && !leaving && fixedAge >= 3.4f) {
                leaving = true;
                Play("BossChallenge", 1f, 0.10f, "Land");
            }
            if (leaving && !gone && fixedAge >= 3.9f) {
                gone = true;
                // Only the server spawns the departure effects and destroys the body.
                if (NetworkServer.active) {
                    BossVfx.Bolt(characterBody.footPosition, characterBody.footPosition + Vector3.up * 40f, 4f);
                    if (SasukeAssets.chidoriBurstEffect) EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                        new EffectData { origin = characterBody.corePosition, scale = 3f }, true);
                    if (SasukeAssets.boltSound) EffectManager.SimpleSoundEffect(SasukeAssets.boltSound.index, characterBody.corePosition, true);
                    Destroy(gameObject);
                }
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority() {
            return InterruptPriority.Death;
        }
    }

    // the boss's sealed look: swaps the worn pieces, holds the aura and floats him while sealed
    public class SasukeBossLook : MonoBehaviour {
        /// <summary>
        /// This is the length of the window ShowNow opens; showUntil and hideUntil are Time.time
        /// deadlines, and −1 means no window.
        /// </summary>
        const float headStart = 1.5f;
        float showUntil = -1f;
        float hideUntil = -1f;

        CharacterBody body;
        Transform model;
        Animator animator;
        bool shown;
        GameObject aura;
        /// <summary>
        /// lifted records whether this component has added its anti-gravity granter, and airControl
        /// keeps the motor's value to restore.
        /// </summary>
        bool lifted;
        float airControl;

        public static bool Shown(GameObject bodyObject) {
            var look = bodyObject ? bodyObject.GetComponent<SasukeBossLook>() : null;
            return look && look.shown;
        }

        /// <summary>
        /// on forces the look shown for 1.5 s and cancels any hide window, off does the reverse,
        /// and Refresh applies the result at once.
        /// </summary>
        public static void ShowNow(GameObject bodyObject, bool on) {
            var look = bodyObject ? bodyObject.GetComponent<SasukeBossLook>() : null;
            if (!look) return;
            if (on) { look.showUntil = Time.time + headStart; look.hideUntil = -1f; }
            else { look.hideUntil = Time.time + headStart; look.showUntil = -1f; }
            look.Refresh();
        }

        void Start() {
            body = GetComponent<CharacterBody>();
            model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            if (model) animator = model.GetComponent<Animator>();
        }

        void Update() {
            Refresh();
            if (animator) animator.SetFloat("CursedSeal", shown ? 1f : 0f);
        }

        void FixedUpdate() {
            // The float runs only where this peer has effective authority, and Lift is called only
            // when sealed-and-alive flips, so the granter count goes up and down in pairs.
            if (!body || !body.characterMotor || !body.hasEffectiveAuthority) return;
            bool alive = body.healthComponent && body.healthComponent.alive;
            bool up = SasukeBoss.IsSealed(body) && alive;
            if (up != lifted) Lift(up);
        }

        void Lift(bool on) {
            lifted = on;
            var motor = body.characterMotor;
            var pull = motor.gravityParameters;
            pull.channeledAntiGravityGranterCount += on ? 1 : -1;
            motor.gravityParameters = pull;
            // Air control is zeroed while floating, and the saved value is restored afterward.
            if (on) { airControl = motor.airControl; motor.airControl = 0f; }
            else motor.airControl = airControl;
        }

        /// <summary>
        /// The real flag clears whichever window agrees with it, so a hide window still overrides a
        /// set flag. Example: ShowNow(false) at time 10 sets hideUntil to 11.5, and the look stays
        /// hidden until then even if the flag is still on, then shows again if it still is.
        /// </summary>
        void Refresh() {
            if (!body || !model) return;
            bool seal = SasukeBoss.IsSealed(body);
            if (seal) showUntil = -1f;
            else hideUntil = -1f;
            bool on = (seal || Time.time < showUntil) && !(Time.time < hideUntil);
            if (on != shown) Show(on);
        }

        void Show(bool on) {
            shown = on;
            var children = model.GetComponent<ChildLocator>();
            if (children) {
                var seals = SasukeSkins.SealWorn(body);
                // Sealed pieces are active only when shown and listed in SealWorn, and regular
                // pieces only when hidden and listed in Worn.
                foreach (var name in SasukeSkins.seal)
                    SetActive(children, name, on && System.Array.IndexOf(seals, name) >= 0);
                var worn = SasukeSkins.Worn(body);
                foreach (var name in SasukeSkins.all)
                    SetActive(children, name, !on && System.Array.IndexOf(worn, name) >= 0);
            }
            if (animator) animator.SetFloat("CursedSeal", on ? 1f : 0f);
            if (on && !aura && CursedSealContent.auraPrefab) {
                var chest = children ? children.FindChild("Chest") : null;
                // The aura goes on the Chest child, or on the body itself when there is none.
                aura = Object.Instantiate(CursedSealContent.auraPrefab, chest ? chest : transform);
                aura.transform.localPosition = Vector3.zero;
                aura.transform.localRotation = Quaternion.identity;
            } else if (!on && aura) {
                foreach (var ps in aura.GetComponentsInChildren<ParticleSystem>())
                    ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                // Emission stops and the object lasts one more second so the particles fade.
                Object.Destroy(aura, 1f);
                aura = null;
            }
        }

        /// <summary>
        /// Child names the locator does not find are skipped.
        /// </summary>
        static void SetActive(ChildLocator children, string name, bool active) {
            var child = children.FindChild(name);
            if (child) child.gameObject.SetActive(active);
        }

        void OnDestroy() {
            if (aura) Object.Destroy(aura);
        }
    }
}
