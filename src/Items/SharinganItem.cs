/*
 * Gives the holder a ready buff that cancels one incoming hit from an enemy character and answers
 * it, then rests for a cooldown. The TakeDamageProcess hook runs on the server before the game
 * handles the hit. A read spends the buff through Behavior, marks the striker in a SharinganMarks
 * component, and at higher stacks also strikes back and stuns. Hits on a marked body that are not
 * read go to Crit, which forces crits for the readers listed on that body. Both visual effects
 * share one procedural mesh and a SymbolOver component that places them above a body resolved from
 * the effect data.
 */
using RoR2;
using SasukeShippudenMod.Modules;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using R2API;
using Object = UnityEngine.Object;
namespace SasukeShippudenMod.Survivors.SasukeShippuden.Items {
public static class SharinganItem {
    static Mesh symbolMesh;
    static Material red, black, white;
    const float copyDamage = 8f;
    /// <summary>
    /// Indexed by Level(stack) - 1: one stack rests 6s, two rest 4.5s, three or more rest 4s.
    /// </summary>
    static readonly float[] cooldown = { 6f, 4.5f, 4f };
    const float holdTime = 2f;
    static readonly float[] markDuration = { 3f, 3f, 3f };
    const float marked = 0.2f;
    /// <summary>
    /// Length of the HiddenInvincibility given after a read, so the other hits of the same burst
    /// are blocked too.
    /// </summary>
    const float volleyGrace = 0.2f;
    const string dodgeSound = "Play_huntress_shift_mini_blink";
    public static BuffDef readyBuff;
    public static BuffDef markBuff;
    static GameObject dodgeEffect, markEffect;
    /// <summary>
    /// Maps a stack count to a level of 1 to 3, so five stacks act like three.
    /// </summary>
    static int Level(int stack) => Mathf.Clamp(stack, 1, 3);
    public static void Init(AssetBundle bundle) {
        // Shapes must run before SymbolEffect, since the effect prefabs copy symbolMesh.
        Shapes();
        var red = new Color(0.9f, 0.08f, 0.1f);
        readyBuff = Content.CreateAndAddBuff("SasukeShippudenSharinganReady",
                    bundle.LoadAsset<Sprite>("texSasukeShippudenSharinganReadyBuffIcon"), red, false, false);
        markBuff = Content.CreateAndAddBuff("SasukeShippudenSharinganMark",
            bundle.LoadAsset<Sprite>("texSasukeShippudenSharinganMarkBuffIcon"), red, false, true);
        dodgeEffect = SymbolEffect("SasukeShippudenSharinganDodge", 1f, dodgeSound, false);
        markEffect = SymbolEffect("SasukeShippudenSharinganMarkEffect", markDuration[0] + 1f, string.Empty, true);
        On.RoR2.HealthComponent.TakeDamageProcess += TakeDamageProcess;
    }
    static void Shapes() {
        if (symbolMesh) return;
        red = SasukeItems.Flat("matSasukeShippudenSharinganIris", new Color(0.82f, 0.04f, 0.07f), 1.6f);
        black = SasukeItems.Flat("matSasukeShippudenSharinganInk", new Color(0.03f, 0.010f, 0.010f), 0f);
        white = SasukeItems.Flat("matSasukeShippudenSharinganWhite", new Color(0.93f, 0.9f, 0.88f), 0f);
        // Three tomoe at 120°, drawn on both faces of the disc.
        var shape = new SasukeItems.Shape(2);
        // The first argument picks one of the two material slots: slot 0 is the red disc at depth
        // 0, and slot 1 holds every ink part.
        shape.Disc(0, Vector2.zero, 1f, 0f, 48);
        // The ink sits 0.012 in front of the disc on each face, so the symbol shows from both
        // sides.
        foreach (float z in new[] { -0.012f, 0.012f }) {
            shape.Ring(1, 0.92f, 1.04f, z, 48);                                  // outer rim
            shape.Ring(1, 0.53f, 0.57f, z, 40);                                  // ring around the pupil
            shape.Disc(1, Vector2.zero, 0.2f, z, 20);
            // Places the tomoe at 90°, 210° and 330°.
            for (int i = 0; i < 3; i++) Tomoe(shape, 90f + i * 120f, z);
        }
        symbolMesh = shape.Build("SasukeShippudenSharinganSymbol");
    }
    /// <summary>
    /// Builds one tomoe: a dot of radius 0.17 on the 0.55 circle, plus a tail of 10 quads that
    /// sweeps 80° onward. The tail drifts outward to 0.62 while its half-width narrows to zero.
    /// </summary>
    static void Tomoe(SasukeItems.Shape shape, float degrees, float z) {
        float a = degrees * Mathf.Deg2Rad;
        shape.Disc(1, new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * 0.55f, 0.17f, z, 18);
        const int steps = 10; const float sweep = 80f; const float center = 0.55f;
        const float radius = 0.17f; const float drift = 0.07f;
        Vector3 left = Vector3.zero, right = Vector3.zero;
        for (int i = 0; i <= steps; i++) {
            float t = i / (float)steps;
            float phi = (degrees + t * sweep) * Mathf.Deg2Rad;
            float r = center + drift * t;
            // At t = 0.5 the tail is at angle degrees + 40, radius 0.585, half-width 0.17 ×
            // 0.5^0.85 ≈ 0.094.
            float w = radius * Mathf.Pow(1f - t, 0.85f);
            Vector3 axis = new Vector3(Mathf.Cos(phi), Mathf.Sin(phi), 0f);
            Vector3 inner = axis * (r - w) + Vector3.forward * z;
            Vector3 outer = axis * (r + w) + Vector3.forward * z;
            // Each quad joins the previous step's edge to the current one, so the first step only
            // seeds left and right.
            if (i > 0) shape.Quad(1, left, right, outer, inner);
            left = inner; right = outer;
        }
    }
    // The pickup wears the eye: a white ball with the red iris and ink on both sides.
    public static GameObject PickupModel() {
        Shapes();
        return SasukeItems.Pickup("SasukeShippudenSharinganPickup", 0.9f, model => {
            var ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            // The temporary primitive only lends its built-in sphere mesh, so the object itself is
            // destroyed at once.
            var sphere = ball.GetComponent<MeshFilter>().sharedMesh; Object.DestroyImmediate(ball);
            SasukeItems.Part(model, "Eyeball", sphere, white).transform.localScale = Vector3.one * 0.9f;
            foreach (float side in new[] { -1f, 1f }) {
                var print = SasukeItems.Part(model, "Iris", symbolMesh, red, black);
                // The sphere at scale 0.9 has a radius of 0.45, so the irises at ±0.455 sit just
                // outside each pole.
                print.transform.localPosition = new Vector3(0f, 0f, 0.455f * side);
                print.transform.localScale = Vector3.one * 0.3f;
            }
        });
    }
    // A symbol burst: it swirls, pops in and fades out — or, as a mark,
    // stays floating over its victim until the mark's gone or they are.
    static GameObject SymbolEffect(string name, float lifetime, string sound, bool lasting) {
        var holder = new GameObject(name + "Holder");
        // The holder is inactive, so the effect's components don't start while the template is
        // being built.
        holder.SetActive(false);
        var effect = new GameObject(name);
        effect.transform.SetParent(holder.transform, false);
        var symbol = SasukeItems.Part(effect.transform, "Symbol", symbolMesh, red, black);
        // Starts invisible until SymbolOver's first LateUpdate sets the real scale.
        symbol.transform.localScale = Vector3.zero;
        var over = effect.AddComponent<SymbolOver>();
        over.symbol = symbol.transform;
        over.lasting = lasting;
        // The dodge lives 1s and the mark 4s (3s mark plus 1s), though SymbolOver usually destroys
        // them sooner.
        effect.AddComponent<DestroyOnTimer>().duration = lifetime;
        var attributes = effect.AddComponent<VFXAttributes>();
        attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
        attributes.DoNotPool = true;
        var component = effect.AddComponent<EffectComponent>();
        component.applyScale = false;
        component.soundName = sound;
        effect.AddComponent<NetworkIdentity>();
        var prefab = PrefabAPI.InstantiateClone(effect, name, false);
        Object.Destroy(holder);
        Content.CreateAndAddEffectDef(prefab);
        return prefab;
    }
    static void TakeDamageProcess(On.RoR2.HealthComponent.orig_TakeDamageProcess orig, HealthComponent self, DamageInfo damageInfo) {
        if (NetworkServer.active && self && self.body && damageInfo != null) {
            // A hit that gets read never reaches Crit, so it can't also be turned into a crit.
            if (!TryRead(self.body, damageInfo)) Crit(self.body, damageInfo);
        }
        // Always runs, with rejected set on a read hit.
        orig.Invoke(self, damageInfo);
    }
    static bool TryRead(CharacterBody body, DamageInfo damageInfo) {
        // Only positive, not already rejected damage to a holder of the ready buff can be read.
        if (!readyBuff || !body.HasBuff(readyBuff) || damageInfo.rejected || damageInfo.damage <= 0f) return false;
        if ((damageInfo.damageType.damageType & (DamageType.FallDamage | DamageType.Silent)) != 0) return false;
        var attacker = damageInfo.attacker;
        // Self-damage and attackers without a CharacterBody are not read, nor, below, are
        // attackers on teams that aren't enemies.
        var striker = attacker && attacker != body.gameObject ? attacker.GetComponent<CharacterBody>() : null;
        if (!striker || !striker.teamComponent || !body.teamComponent
            || !TeamManager.IsTeamEnemy(striker.teamComponent.teamIndex, body.teamComponent.teamIndex)) return false;
        var item = body.GetComponent<Behavior>();
        if (!item) return false;
        // The hit is rejected before any response, so the incoming damage is cancelled even if the
        // striker dies from the copy-back.
        damageInfo.rejected = true;
        body.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, volleyGrace);
        int level = Level(item.stack);
        // Read removes the buff and restarts the cooldown, so a second hit in the same burst
        // relies only on volleyGrace.
        item.Read();
        Show(dodgeEffect, body);
        Mark(striker, body, level);
        // Level 2 adds the copy-back, and level 3 adds a 2s stun on non-boss strikers.
        if (level >= 2) CopyBack(striker, body);
        if (level >= 3 && !striker.isBoss) SetStateOnHurt.SetStunOnObject(striker.gameObject, 2f);
        return true;
    }
    // Marks the striker: for a while, the reader's hits on it crit.
    static void Mark(CharacterBody target, CharacterBody reader, int level) {
        if (!target.healthComponent || !target.healthComponent.alive || !markBuff) return;
        var marks = target.GetComponent<SharinganMarks>();
        if (!marks) marks = target.gameObject.AddComponent<SharinganMarks>();
        // Every level gives 3s, but level 3 also opens a window in which any attacker's damage on
        // the target is raised.
        float time = markDuration[level - 1];
        marks.Add(reader, time);
        if (level >= 3) marks.tsukuyomiUntil = Time.fixedTime + time;
        target.AddTimedBuff(markBuff, time);
        Show(markEffect, target);
    }
    static void CopyBack(CharacterBody striker, CharacterBody reader) {
        if (!striker.healthComponent || !striker.healthComponent.alive) return;
        // Deals eight times the reader's base damage, for example 12 × 8 = 96, with its own crit
        // roll.
        striker.healthComponent.TakeDamage(new DamageInfo {
            attacker = reader.gameObject, inflictor = reader.gameObject,
            damage = reader.damage * copyDamage, crit = reader.RollCrit(),
            position = striker.corePosition, force = Vector3.zero, procCoefficient = 1f,
            damageType = DamageType.Generic, damageColorIndex = DamageColorIndex.Item,
            inflictedHurtbox = striker.mainHurtBox });
    }
    static void Crit(CharacterBody victim, DamageInfo damageInfo) {
        if (!damageInfo.attacker || !markBuff || !victim.HasBuff(markBuff)) return;
        var marks = victim.GetComponent<SharinganMarks>();
        if (!marks) return;
        // The 1.2× boost applies to every attacker during the window, not only to the reader.
        if (Time.fixedTime < marks.tsukuyomiUntil) damageInfo.damage *= 1.2f;
        var attacker = damageInfo.attacker.GetComponent<CharacterBody>();
        // Only attackers with an unexpired entry get the forced crit, so one reader's mark doesn't
        // help its allies.
        if (!damageInfo.crit && attacker && marks.By(attacker)) damageInfo.crit = true;
    }
    static void Show(GameObject effect, CharacterBody body) {
        if (!effect) return;
        var data = new EffectData { origin = body.corePosition, rotation = Quaternion.identity, scale = 1f };
        data.SetNetworkedObjectReference(body.gameObject);
        EffectManager.SpawnEffect(effect, data, true);
    }
    static float Cooldown(int stack) => cooldown[Level(stack) - 1];
    // Grants the ready buff once the cooldown has run out; reading a hit spends it.
    public class Behavior : CharacterBody.ItemBehavior {
        /// <summary>
        /// Starts at zero, so the first server FixedUpdate grants the buff at once.
        /// </summary>
        float resting;
        public void Read() {
            if (body.HasBuff(readyBuff)) body.RemoveBuff(readyBuff);
            // Sets the rest from the current stack, so gaining stacks mid-rest changes only the
            // next rest.
            resting = Cooldown(stack);
        }
        void FixedUpdate() {
            if (!NetworkServer.active || !body || !readyBuff || body.HasBuff(readyBuff)) return;
            // Counts down only while the buff is absent, so time spent holding it doesn't store
            // up.
            resting -= Time.fixedDeltaTime;
            if (resting <= 0f) body.AddBuff(readyBuff);
        }
        void OnDestroy() {
            if (NetworkServer.active && body && readyBuff && body.HasBuff(readyBuff)) body.RemoveBuff(readyBuff);
        }
    }
    internal class SharinganMarks : MonoBehaviour {
        readonly List<KeyValuePair<CharacterBody, float>> marks = new List<KeyValuePair<CharacterBody, float>>();
        public float tsukuyomiUntil;
        public void Add(CharacterBody reader, float duration) {
            // Clears destroyed readers, expired entries and this reader's older entry, so each
            // reader keeps at most one expiry.
            marks.RemoveAll(mark => !mark.Key || mark.Key == reader || mark.Value <= Time.fixedTime);
            marks.Add(new KeyValuePair<CharacterBody, float>(reader, Time.fixedTime + duration));
        }
        public bool By(CharacterBody attacker) {
            foreach (var mark in marks) if (mark.Key == attacker && Time.fixedTime < mark.Value) return true;
            return false;
        }
    }
    internal class SymbolOver : MonoBehaviour {
        /// <summary>
        /// Maps each victim to its one lasting mark symbol, which is shared by every instance.
        /// </summary>
        static readonly Dictionary<GameObject, SymbolOver> lastingOn = new Dictionary<GameObject, SymbolOver>();
        public Transform symbol;
        public bool lasting;
        CharacterBody body;
        float height, size, age, leaving = -1f;
        void Start() {
            var component = GetComponent<EffectComponent>();
            var reference = component && component.effectData != null ? component.effectData.ResolveNetworkedObjectReference() : null;
            body = reference ? reference.GetComponent<CharacterBody>() : null;
            if (!body) { Destroy(gameObject); return; }
            if (lasting) {// one to a victim: a fresh mark takes the symbol over
                if (lastingOn.TryGetValue(body.gameObject, out var old) && old) Destroy(old.gameObject);
                lastingOn[body.gameObject] = this;
            }
            // A body of radius 1 gives 0.55, so 0.4125 for a mark and 0.495 for a dodge; very
            // small bodies clamp to 0.35.
            size = Mathf.Clamp(0.3f + body.radius * 0.25f, 0.35f, 1.6f) * (lasting ? 0.75f : 0.9f);
            // The offset is kept relative to the body's transform, so the symbol follows it up and
            // down.
            height = Top(body) - body.transform.position.y + size * 0.8f;
            // Placing it right away keeps the first frame from showing it at the spawn origin.
            LateUpdate();
        }
        void OnDestroy() {
            if (lasting && body && lastingOn.TryGetValue(body.gameObject, out var mine) && mine == this) lastingOn.Remove(body.gameObject);
        }
        // The model's own top at this moment, bone poses included, capped a little above the core.
        static float Top(CharacterBody body) {
            // With a core at y 10 and radius 1, the top starts at 11, rises to the highest enabled
            // mesh renderer, and is capped at 14.
            float top = body.corePosition.y + body.radius;
            var model = body.modelLocator ? body.modelLocator.modelTransform : null;
            if (!model) return top;
            foreach (var renderer in model.GetComponentsInChildren<Renderer>()) {
                if (renderer.enabled && (renderer is SkinnedMeshRenderer || renderer is MeshRenderer)) top = Mathf.Max(top, renderer.bounds.max.y);
            }
            return Mathf.Min(top, body.corePosition.y + Mathf.Max(2f, body.radius * 4f));
        }
        void LateUpdate() {
            if (!body) { Destroy(gameObject); return; }
            age += Time.deltaTime;
            float scale;
            if (!lasting) {
                // Grows to 1.25 by 0.12s, settles to 1 by 0.3s, holds until 0.55s, then fades to
                // zero at 0.8s.
                scale = age < 0.12f ? Mathf.Lerp(0f, 1.25f, age / 0.12f) :
                        age < 0.3f ? Mathf.Lerp(1.25f, 1f, (age - 0.12f) / 0.18f) : Mathf.Clamp01(1f - (age - 0.55f) / 0.25f);
                if (age > 0.8f) { Destroy(gameObject); return; }
            } else {
                // Gone when the mark runs out or the body does; blinks out over 0.2s.
                if (!(markBuff && body.HasBuff(markBuff) && body.healthComponent && body.healthComponent.alive)
                    && leaving < 0f && age > 0.3f) leaving = age;
                scale = Mathf.Min(1f, age / 0.15f);
                if (leaving >= 0f) {
                    // Shrinks linearly over 0.2s from whatever scale the pop-in had reached.
                    scale *= Mathf.Max(0f, 1f - (age - leaving) / 0.2f);
                    if (age - leaving > 0.2f) { Destroy(gameObject); return; }
                }
            }
            transform.position = body.transform.position + Vector3.up * height;
            var cam = Camera.main;
            // Faces along the line from the camera to the symbol.
            if (cam) transform.rotation = Quaternion.LookRotation(transform.position - cam.transform.position);
            symbol.localScale = Vector3.one * size * scale;
            // Marks turn slowly; dodge bursts spin fast.
            symbol.localRotation = Quaternion.Euler(0f, 0f, -age * (lasting ? 90f : 400f));
        }
    }
}
}
