/*
 * Plays the Hawk bond as a timeline read from combo. Every frame, FixedUpdate calls Hold and
 * Face(facing) and runs each beat whose time has been reached. OnEnter, Cut and ToEnd each blink
 * Sasuke with Appear and rewrite facing, and later frames keep applying that direction. The cuts
 * run in a catch-up loop from cuts at cutInterval spacing; ToEnd, the sheathe clip, Cross and
 * Burst follow. Damage is built and fired only on the authority, and the blade's fire nature
 * chooses between burning and a stun.
 */
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds {
    // Hawk bond. Sasuke blinks in, flashes the Mangekyou and then blinks from cut to cut around the
    // target, each cut a blade blast. He steps out, sheathes, both blades cross in an X of lightning,
    // and a chidori burst throws nine forks out from the target.
    public class HawkCrossCutSasuke : KizunaPart {
        const float cutClipDuration = 0.45f;
        const float toEndBefore = 0.15f;              // the end beat leaves this much of the sheathe on the clock
        const int burstBolts = 9;
        /// <summary>
        /// Cut picks clip k/2 modulo the array length. Because k steps by two, the four clips play
        /// in order and wrap after the fourth cut.
        /// </summary>
        static readonly string[] cutClips = {"Kusanagi2", "Kusanagi3", "KusanagiFireCut", "ChidoriBladeThrust"};
        static readonly Color rim = new Color(0.45f, 0.75f, 1f);
        static readonly Color fill = new Color(0.05f, 0.1f, 0.2f, 0.35f);
        static readonly Color lightning = new Color(0.55f, 0.8f, 1f);
        /// <summary>
        /// The direction FixedUpdate reapplies each frame. It changes only when a blink sets a new
        /// one.
        /// </summary>
        Vector3 facing;
        /// <summary>
        /// Index of the next cut to perform. It advances by two per cut.
        /// </summary>
        int nextCut;
        bool atEnd;

        public override void OnEnter() {
            base.OnEnter();
            if (combo == null) return;
            Afterimage.Spawn(gameObject, rim, fill, cutClipDuration);
            // Appear's result is where the arrival effect is spawned.
            var start = Appear(Frame(-(float)combo["backOffset"], -(float)combo["startBefore"], 0f));
            // Side-on to the first cut.
            facing = -right;
            Face(facing);
            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData {
                    origin = start + Vector3.up,
                    scale = 0.7f,
                }, false);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            PlayCrossfade("FullBody, Override", "Land", "Roll.playbackRate", cutClipDuration, 0.03f);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            if (combo == null) return;
            Hold();
            Face(facing);
            if (Passed("flashA")) Glint();
            var count = Mathf.RoundToInt((float)combo["cutCount"]);
            // With cuts 1.0, cutInterval 0.2 and cutCount 6, cuts k=0, 2 and 4 run at 1.0, 1.4 and
            // 1.8, then nextCut reaches 6 and the loop stops. Several cuts can run in one frame if
            // the clock jumped.
            while (nextCut < count && fixedAge >= (float)combo["cuts"] + nextCut * (float)combo["cutInterval"]) {
                Cut(nextCut);
                nextCut += 2;
            }
            // atEnd makes the blink to the end spot happen once, 0.15 s before the sheathe beat.
            if (!atEnd && fixedAge >= (float)combo["sheathe"] - toEndBefore) ToEnd();
            if (Passed("sheathe")) {
                PlayCrossfade("FullBody, Override", "KusanagiSheathe", "Roll.playbackRate", 0.55f, 0.05f);
                Util.PlaySound(SasukeSounds.kusanagiSwing, gameObject);
            }
            if (Passed("cross")) Cross();
            if (Passed("burst")) Burst();
        }

        // Sasuke's own Mangekyou flash, at the eye.
        void Glint() {
            var eye = FindModelChild("EyePoint");
            var flash = Kizuna.Shared("SasukeMangekyou.SharinganFlash");
            // Skipped if either the eye child or the shared flash is missing. The flash is
            // parented to the eye so it follows the head, and it is destroyed after one second.
            if (eye && flash) Object.Destroy(Object.Instantiate(flash, eye.position, eye.rotation, eye), 1f);
            Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
        }

        void Cut(int k) {
            // Read before Appear moves the body, so the afterimage, the facing and the lightning
            // all span the jump from the old spot to the new one.
            var from = characterBody.footPosition;
            var to = KizunaCombos.HawkCutEnd(combo, target, forward, k);
            Afterimage.Spawn(gameObject, rim, fill, 0.5f);
            Appear(to);
            // Facing is the levelled direction of travel, with forward passed to Level as well.
            facing = Kizuna.Level(to - from, forward);
            Face(facing);
            PlayCrossfade("FullBody, Override", cutClips[(k / 2) % cutClips.Length], "Roll.playbackRate", cutClipDuration, 0.03f);
            Util.PlaySound(SasukeSounds.kusanagiSwing, gameObject);
            Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
            LightningBolt.Create(from + Vector3.up * 1.1f, to + Vector3.up * 1.1f, 0.12f, 0.25f, false, false);
            if (isAuthority) {
                // A fire blade makes the cut burn and marks it as fire; otherwise the cut stuns
                // for one second instead.
                var fire = BladeNature.IsFire(gameObject);
                var cutType = DamageTypeCombo.GenericSpecial;
                if (fire) cutType = SasukeDamage.Burning(cutType);
                else cutType.damageType |= DamageType.Stun1s;
                var cut = FinalBlast(cutType);
                cut.radius = (float)combo["cutReach"];
                cut.baseDamage = damageStat * (float)combo["cutDamage"];
                cut.baseForce = 300f;
                if (fire) SasukeDamage.MarkFire(cut);
                cut.Fire();
            }
        }

        void ToEnd() {
            atEnd = true;
            Afterimage.Spawn(gameObject, rim, fill, 0.4f);
            // Blinks to the end spot, set by endSide and endBefore, and turns to face back along
            // -forward.
            Appear(Frame(-(float)combo["endSide"], -(float)combo["endBefore"], 0f));
            facing = -forward;
            Face(facing);
            PlayCrossfade("FullBody, Override", "Land", "Roll.playbackRate", 0.3f, 0.03f);
        }

        void Cross() {
            // The bolts reach 1.2 times cutRadius on each side of the target, so each one spans
            // 2.4 × cutRadius.
            var reach = (float)combo["cutRadius"] * 1.2f;
            // Two diagonal bolts through the target, crossing in an X.
            var diagonals = new[] {
                (forward + right).normalized,
                (forward - right).normalized,
            };
            // Each diagonal lies 45° between forward and right, so the pair crosses at right
            // angles one unit above the target.
            foreach (var d in diagonals) {
                var from = target - d * reach + Vector3.up;
                var to = target + d * reach + Vector3.up;
                SkyBolt.Spawn(from, to, cutClipDuration, 0.5f, cutClipDuration, 0.8f, lightning);
                LightningBolt.Create(from, to, 0.2f, 0.4f, false, false);
            }
            Util.PlaySound(SasukeSounds.kirinCast, gameObject);
        }

        void Burst() {
            // Read outside the authority block because the flame effect below also depends on it
            // on every machine.
            var fire = BladeNature.IsFire(gameObject);
            if (isAuthority) {
                var burstType = DamageTypeCombo.GenericSpecial;
                burstType.damageType |= DamageType.Stun1s;
                if (fire) burstType = SasukeDamage.Burning(burstType);
                var burst = FinalBlast(burstType);
                burst.baseForce = 800f;
                // The burst always stuns, adds burning on a fire blade, and is marked for a long
                // stun. It is tagged as fire or as current to match the blade.
                KizunaMarks.Mark(burst, KizunaMarks.longStun);
                if (fire) SasukeDamage.MarkFire(burst); else SasukeDamage.MarkKizunaCurrent(burst);
                burst.Fire();
            }
            // Bolt slam over the crossing, chidori globe over it.
            var at = target + Vector3.up;
            if (SasukeAssets.boltImpactEffect)
                EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect, new EffectData { origin = target, start = target + Vector3.up * 30f, scale = 5f }, false);
            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = at, scale = (float)combo.radius * cutClipDuration }, false);
            if (fire && SasukeAssets.fireBlastEffect)
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = at, scale = (float)combo.radius * 0.4f }, false);
            // Nine forks out, evenly spaced from a random phase.
            var phase = Random.Range(0f, 360f);
            for (var i = 0; i < burstBolts; i++) {
                var direction = Quaternion.AngleAxis(phase + 360f * i / burstBolts, Vector3.up) * forward;
                var to = Kizuna.Ground(target + direction * (float)combo.radius * Random.Range(0.75f, 1f), 3f, 6f) + Vector3.up * 0.2f;
                LightningBolt.Create(at, to, 0.3f, 0.35f, false, false);
            }
            Util.PlaySound(SasukeSounds.kirinStrike, gameObject);
            Util.PlaySound(SasukeSounds.chidoriBlast, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(target,
                new Wave { amplitude = 4f, frequency = 28f, cycleOffset = 0f }, 0.5f, (float)combo.radius * 4f, true);
        }

        public override void OnExit() {
            // Clears the full-body layer so the sheathe or cut clip does not carry past the state.
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
