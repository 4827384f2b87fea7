using EntityStates;
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss {
    // On his second bar the rival's wings carry hurtboxes of their own, spread along each wing. Blows
    // there land half again as hard and fill a counter; once it reaches a share of his full health he
    // crashes to the ground (BossCrash).
    public class SasukeBossWings : MonoBehaviour, IOnIncomingDamageServerReceiver {
        private CharacterBody body;
        private KizunaRivalBoss rival;
        private EntityStateMachine machine;
        private Transform model;
        private readonly Transform[] tips = new Transform[2];
        private readonly Transform[] roots = new Transform[2];
        private readonly List<HurtBox> boxes = new List<HurtBox>();
        private readonly List<SphereCollider> spheres = new List<SphereCollider>();
        private float tally;
        private bool exposed, shown, crashDue;
        /// <summary>
        /// Starts well in the past so the first wing hit logs at once.
        /// </summary>
        private float lastLog = -10f;

        private void Start() {
            body = GetComponent<CharacterBody>();
            rival = GetComponent<KizunaRivalBoss>();
            machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            ChildLocator locator = model ? model.GetComponent<ChildLocator>() : null;
            string[] bones = { "WingL", "WingR" };
            for (int wing = 0; wing < 2; wing++) {
                tips[wing] = locator ? locator.FindChild(bones[wing]) : null;
                roots[wing] = Root(tips[wing]);
            }
            // Boxes are looked up as SasukeBossWingHurtBox0 up to total - 1; missing ones are
            // skipped. The first half belong to the left wing and the second half to the right.
            int total = 2 * SasukeBossValues.wingSpots.Length;
            for (int i = 0; i < total; i++) {
                Transform hurtbox = model ? model.Find(SasukeBossMechanics.wingName + i) : null;
                HurtBox box = hurtbox ? hurtbox.GetComponent<HurtBox>() : null;
                if (box) {
                    boxes.Add(box);
                    // Kept index for index with boxes; an entry here may be null.
                    spheres.Add(hurtbox.GetComponent<SphereCollider>());
                }
            }
        }

        // Walks up from the tip while the bones are still wing pieces (warm, whand, wfinger, wing);
        // the highest of them is the wing's root.
        private Transform Root(Transform tip) {
            Transform root = tip;
            // Stops at the model. If the tip's parent is not a wing piece, the root stays the tip
            // itself.
            for (Transform parent = tip ? tip.parent : null; parent && parent != model; parent = parent.parent) {
                string name = parent.name.ToLowerInvariant();
                // Only the last space-separated word of the lowercased name is tested against the
                // wing prefixes.
                int space = name.LastIndexOf(' ');
                string last = space >= 0 ? name.Substring(space + 1) : name;
                if (!last.StartsWith("warm") && !last.StartsWith("whand") && !last.StartsWith("wfinger") && !last.StartsWith("wing")) break;
                root = parent;
            }
            return root;
        }

        // His second bar, and alive.
        private bool SecondBar => rival && rival.phase >= 2 && !rival.changing && body && body.healthComponent && body.healthComponent.alive;

        // On his second bar, his wings shown, not down, and not crashing, awakening or dying.
        private bool Exposed() {
            if (!SecondBar || !SasukeBossLook.Shown(gameObject) || SasukeBossMechanics.Down(body) || !machine) return false;
            return !(machine.state is BossCrash) && !(machine.state is BossAwaken) && !(machine.state is BossDeath);
        }

        private void Update() {
            bool expose = Exposed();
            // Colliders are switched only when the exposed state changes, not every frame.
            if (expose == exposed) return;
            exposed = expose;
            foreach (HurtBox box in boxes) if (box) box.enabled = expose;
            foreach (SphereCollider sphere in spheres) if (sphere) sphere.enabled = expose;
        }

        // The hurtboxes follow the wings, spaced along each from root to tip; their radius scales with
        // the wing's length.
        private void LateUpdate() {
            // Needs the full set of boxes, since each box's slot is found by index. With any box
            // missing, none are moved.
            if (!exposed || boxes.Count < 2 * SasukeBossValues.wingSpots.Length) return;
            int at = 0;
            for (int wing = 0; wing < 2; wing++) {
                // A wing without bones still uses up its slots, so the other wing's boxes keep
                // their indices.
                if (!tips[wing] || !roots[wing]) { at += SasukeBossValues.wingSpots.Length; continue; }
                Vector3 root = roots[wing].position, tip = tips[wing].position;
                float reach = Mathf.Max(0.5f, Vector3.Distance(root, tip));
                for (int i = 0; i < SasukeBossValues.wingSpots.Length; i++) {
                    HurtBox box = boxes[at];
                    SphereCollider sphere = spheres[at];
                    at++;
                    box.transform.position = Vector3.Lerp(root, tip, SasukeBossValues.wingSpots[i]);
                    // The radius is local, so dividing by the lossy scale gives a world radius of
                    // 0.3 × reach. For example, reach 4 and scale 2 give a local radius of 0.6 and
                    // a world radius of 1.2.
                    if (sphere) sphere.radius = 0.3f * reach / Mathf.Max(0.0001f, Mathf.Abs(box.transform.lossyScale.x));
                }
            }
        }

        // Six percent of his full health.
        private float Threshold => Mathf.Max(1f, (body && body.healthComponent ? body.healthComponent.fullHealth : 1000f) * 0.06f);

        // Server: shows the wings' fill on his guard bar, and crashes him once a crash is due and his
        // body machine is back in its main state.
        private void FixedUpdate() {
            if (!NetworkServer.active || !body || !rival) return;
            if (!SecondBar) {
                // Progress never carries over from one time on the second bar to the next.
                tally = 0f;
                crashDue = false;
                // The guard bar is reset once, on leaving the second bar, not every tick.
                if (shown) { shown = false; rival.SetGuard(-1f, SasukeBossMechanics.wingColor); }
                return;
            }
            if (!machine) machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            bool down = SasukeBossMechanics.Down(body);
            // The bar reads full while he is down or a crash is waiting.
            rival.SetGuard(down || crashDue ? 1f : Mathf.Clamp01(tally / Threshold), SasukeBossMechanics.wingColor);
            shown = true;
            // A crash that had to wait is started only from his main state with nothing queued.
            if (crashDue && machine && machine.IsInMainState() && !machine.HasPendingState()) Crash();
        }

        public void OnIncomingDamageServer(DamageInfo info) {
            if (info == null || info.rejected || !info.inflictedHurtbox || !boxes.Contains(info.inflictedHurtbox) || !Exposed()) return;
            // Boosted before Fill, so the counter counts the raised damage. A 100 hit counts as
            // 150.
            info.damage *= 1.5f;
            info.damageColorIndex = DamageColorIndex.Fragile;
            Fill(info.damage);
            if (Time.time - lastLog >= 0.5f) {
                lastLog = Time.time;
                Log.Info("the Sasuke rival's wings struck: " + (tally / Threshold).ToString("0.00") + " full");
            }
        }

        // Counts damage toward the crash; the lab strike pays in here too.
        private void Fill(float damage) {
            // While a crash is due, further hits add nothing. Damage past the threshold is dropped
            // when the counter resets.
            if (crashDue) return;
            tally += damage;
            if (tally < Threshold) return;
            tally = 0f;
            crashDue = true;
            // Crashes at once only if the current state yields to a Death-priority interrupt.
            // Otherwise FixedUpdate starts it later from the main state.
            if (machine && machine.state != null && machine.state.GetMinimumInterruptPriority() <= InterruptPriority.Death)
                Crash();
        }

        private void Crash() {
            // Cleared first so FixedUpdate does not start a second crash.
            crashDue = false;
            if (machine) machine.SetInterruptState(new BossCrash(), InterruptPriority.Death);
            Log.Info("the Sasuke rival's wings give: he crashes into the river");
        }

        // Debug strike: deals a share of his full health to the wings, credited to the first player.
        // A share of zero or less prints where the wings and their boxes are instead.
        internal void LabStrike(float share) {
            if (!NetworkServer.active || !body || !body.healthComponent) return;
            if (share <= 0f) {
                for (int wing = 0; wing < 2; wing++) {
                    string chain = "";
                    // Builds the bone chain from below the model down to the tip, joined by ">".
                    for (Transform b = tips[wing]; b && b != model; b = b.parent) chain = b.name + (chain.Length > 0 ? " > " : "") + chain;
                    Debug.Log("[SasukeShippuden] wing " + wing + ": root " + (roots[wing] ? roots[wing].name : "none") + " tip " + (tips[wing] ? tips[wing].name : "none") + ", chain " + chain);
                }
                for (int i = 0; i < boxes.Count; i++) {
                    Vector3 p = boxes[i].transform.position;
                    float world = spheres[i] ? spheres[i].radius * Mathf.Abs(boxes[i].transform.lossyScale.x) : 0f;
                    Debug.Log("[SasukeShippuden] wing box " + i + " at " + p.x.ToString("0.0") + " " + p.y.ToString("0.0") + " " + p.z.ToString("0.0") + " r " + world.ToString("0.00") + ", on " + boxes[i].enabled);
                }
                Debug.Log("[SasukeShippuden] the wings: exposed " + exposed + ", " + (tally / Threshold).ToString("0.00") + " full, crash due " + crashDue + ", down " + SasukeBossMechanics.Down(body));
                return;
            }
            if (!SecondBar) { Debug.Log("[SasukeShippuden] ssboss_wing: not his second bar"); return; }
            // A share of 0.06 deals exactly one threshold's worth.
            float amount = body.healthComponent.fullHealth * share;
            // With no players, the dealer is null and the damage has no attacker.
            CharacterMaster master = PlayerCharacterMasterController.instances.Count > 0 ? PlayerCharacterMasterController.instances[0].master : null;
            GameObject dealer = master && master.GetBody() ? master.GetBody().gameObject : null;
            // This has no inflicted hurtbox, so OnIncomingDamageServer ignores it. The 1.5 boost
            // does not apply, and Fill is called directly below.
            body.healthComponent.TakeDamage(new DamageInfo { attacker = dealer, inflictor = dealer, damage = amount, position = body.corePosition, procCoefficient = 0f, damageType = DamageType.BypassArmor | DamageType.Freeze2s, damageColorIndex = DamageColorIndex.Fragile });
            Fill(amount);
            Debug.Log("[SasukeShippuden] the wings: " + (tally / Threshold).ToString("0.00") + " full" + (crashDue ? ", crash due" : ""));
        }
    }
}
