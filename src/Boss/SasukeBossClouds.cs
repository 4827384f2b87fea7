/*
 * Builds a cloud character at load by cloning the Lesser Wisp body, hiding its visuals, giving it
 * a heated cloud look and a drift component, and registering it with a blank master. On the
 * server, Raise summons clouds on the boss's team over the arena or the boss and records them in a
 * per-boss list, which Gather, Spend and Clear then move or kill. That list is pruned of dead
 * clouds whenever read through Of and emptied at each server stage start. A raised cloud has its
 * AI turned off and moves only by CloudDrift.
 */
using System.Collections.Generic;
using KizunaMod;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // The clouds he raises are bodies built off the Lesser Wisp, with its own
    // look hidden and a heated cloud put in its place.
    public static class SasukeBossClouds
    {
        /// <summary>
        /// Both stay null when the wisp fails to load; Raise then does nothing.
        /// </summary>
        public static GameObject bodyPrefab;
        public static GameObject masterPrefab;

        public static void Init()
        {
            // Wisp the cloud is built off.
            GameObject wisp = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/WispBody");
            if (!wisp)
            {
                Log.Error("the rival: no Lesser Wisp body to make his heated clouds from");
                return;
            }

            bodyPrefab = PrefabAPI.InstantiateClone(wisp, "QuaneniaSasukeShippudenBossCloudBody", true);
            CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();

            body.baseNameToken = SasukeBoss.Token("CLOUD_NAME");
            body.subtitleNameToken = "";
            // Health 120 plus 36 per level, with no damage and no regeneration.
            body.baseMaxHealth = 120;
            body.levelMaxHealth = 36;
            body.baseArmor = 0;
            body.baseDamage = 0;
            body.levelDamage = 0;
            body.baseMoveSpeed = 9;
            body.baseRegen = 0;
            body.levelRegen = 0;

            body.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;

            ModelLocator locator = bodyPrefab.GetComponent<ModelLocator>();
            Transform model = locator ? locator.modelTransform : null;

            if (model)
            {
                // The wisp's own renderers, particles and lights are all hidden.
                foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>(true))
                    renderer.enabled = false;
                foreach (ParticleSystem emitter in model.GetComponentsInChildren<ParticleSystem>(true))
                {
                    ParticleSystem.EmissionModule emission = emitter.emission;
                    emission.enabled = false;
                }
                foreach (Light light in model.GetComponentsInChildren<Light>(true))
                    light.enabled = false;
                CharacterModel characterModel = model.GetComponent<CharacterModel>();
                // An empty renderer list leaves the CharacterModel nothing to drive.
                if (characterModel)
                    characterModel.baseRendererInfos = new CharacterModel.RendererInfo[0];
                // Look's parts are children of the model, so they inherit this 4.5 scale: the
                // storm mass ends at 4 and the heat sphere at 3.
                model.localScale *= 4.5f;
                Look(model);
            }

            // Added to the prefab, so every summoned cloud carries one.
            bodyPrefab.AddComponent<CloudDrift>();

            Modules.Content.AddCharacterBodyPrefab(bodyPrefab);
            masterPrefab = Modules.Prefabs.CreateBlankMasterPrefab(bodyPrefab, "QuaneniaSasukeShippudenBossCloudMaster");

            // Every boss's record is dropped at each server stage start.
            Stage.onServerStageBegin += _ => clouds.Clear();
        }

        // A storm cloud around a spinning flame shell and a light.
        static void Look(Transform model)
        {
            GameObject storm = new GameObject("HeatedCloud");
            storm.transform.SetParent(model, false);

            // The storm mass appears only when its asset has loaded; the shell and light are added
            // either way.
            GameObject mass = SasukeAssets.stormCloudPrefab
                ? UnityEngine.Object.Instantiate(SasukeAssets.stormCloudPrefab, storm.transform)
                : null;
            if (mass)
            {
                mass.transform.localPosition = Vector3.zero;
                mass.transform.localScale = Vector3.one * .8888889f;
            }

            Material hull = BossVfx.Shell(new Color(1, .32f, .04f), new Color(1, .18f, .02f), .45f,
                .85f, true);
            GameObject heat = BossVfx.MeshObject("Heat", storm.transform, BossVfx.Sphere, hull);
            heat.transform.localScale = Vector3.one * .6666667f;
            // Spins at a different rate on each axis.
            heat.AddComponent<BossVfx.Spin>().speed = new Vector3(20, 45, 10);

            Light glow = new GameObject("Light").AddComponent<Light>();
            glow.transform.SetParent(storm.transform, false);
            glow.color = new Color(1, .45f, .15f);
            glow.range = 30;
            glow.intensity = 2.5f;
        }

        // His living clouds.
        public static List<CharacterBody> Of(CharacterBody boss)
        {
            // A boss with no record gets a new empty list. Otherwise the stored list itself is
            // returned, so changes to it, as in Spend, change the record.
            if (!boss || !clouds.TryGetValue(boss, out List<CharacterBody> list))
                return new List<CharacterBody>();

            list.RemoveAll(cloud => !cloud || !cloud.healthComponent || !cloud.healthComponent.alive);
            return list;
        }

        public static int Count(CharacterBody boss) => Of(boss).Count;

        // One more, over him, up to eight.
        public static void Raise(CharacterBody boss)
        {
            // The cap of eight counts only living clouds, since Of prunes first.
            if (!NetworkServer.active || !boss || !boss.master || !masterPrefab || Of(boss).Count >= 8)
                return;

            // Over the arena when he stands in it, else over him.
            KizunaArena arena = KizunaArena.current;
            Vector3 origin = arena != null && arena.OnFloor(boss.footPosition, 4)
                ? arena.center : boss.footPosition;
            // A random point up to 22 m out horizontally and 30 to 38 m up.
            Vector2 ring = Random.insideUnitCircle * 22;
            Vector3 over = origin + new Vector3(ring.x, 34 + Random.Range(-4f, 4f), ring.y);

            BossVfx.Fire(boss.corePosition + Vector3.up * 3, over, .6f, 1.2f);

            // The cloud joins the boss's team, ignores the team member limit and takes the ambient
            // level.
            CharacterMaster cloud = new MasterSummon
            {
                masterPrefab = masterPrefab,
                position = over,
                rotation = Quaternion.identity,
                summonerBodyObject = boss.gameObject,
                teamIndexOverride = boss.teamComponent ? boss.teamComponent.teamIndex : TeamIndex.Monster,
                ignoreTeamMemberLimit = true,
                useAmbientLevel = true
            }.Perform();

            CharacterBody body = cloud ? cloud.GetBody() : null;
            if (!body)
                return;

            // The cloud is moved by its drift alone.
            foreach (BaseAI ai in cloud.GetComponents<BaseAI>())
                ai.enabled = false;

            CloudDrift drift = body.GetComponent<CloudDrift>();
            if (drift)
                drift.to = over;

            if (!clouds.ContainsKey(boss))
                clouds[boss] = new List<CharacterBody>();
            clouds[boss].Add(body);
        }

        // Sends his clouds fast into a ring over the given point.
        public static void Gather(CharacterBody boss, Vector3 over, float radius)
        {
            List<CharacterBody> all = Of(boss);
            for (int i = 0; i < all.Count; i++)
            {
                CloudDrift drift = all[i].GetComponent<CloudDrift>();
                if (!drift)
                    continue;

                // Evenly spaced around a ring of 0.6 of the radius. Example: four clouds and
                // radius 20 stand 12 m out at 0, 90, 180 and 270 degrees.
                float angle = i * 360f / Mathf.Max(1, all.Count) * Mathf.Deg2Rad;
                drift.to = over + new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * radius * .6f;
                // Nothing in this file sets fast back to false.
                drift.fast = true;
            }
        }

        public static int Spend(CharacterBody boss)
        {
            List<CharacterBody> all = Of(boss);
            // Counted before the kills, so the return value is how many were spent.
            int count = all.Count;

            foreach (CharacterBody cloud in all)
            {
                if (cloud && cloud.master)
                    cloud.master.TrueKill();
            }

            // Emptying the stored list makes Count read zero at once.
            all.Clear();

            return count;
        }

        public static void Clear(CharacterBody boss)
        {
            Spend(boss);
            // Unlike Spend, this drops the boss's record as well.
            clouds.Remove(boss);
        }

        static readonly Dictionary<CharacterBody, List<CharacterBody>> clouds = new Dictionary<CharacterBody, List<CharacterBody>>();

        // Straight to its spot.
        public class CloudDrift : MonoBehaviour
        {
            private const float speed = 4f;
            private const float fastSpeed = 16f;
            public bool fast;

            public Vector3 to;
            CharacterBody body;
            InputBankTest input;
            Rigidbody rigid;

            void Awake()
            {
                body = GetComponent<CharacterBody>();
                input = GetComponent<InputBankTest>();
                rigid = GetComponent<Rigidbody>();
                to = transform.position;
            }

            void FixedUpdate()
            {
                if (!NetworkServer.active || !body)
                    return;

                // Zeroing the move input keeps the wisp's own movement from pushing it.
                if (input)
                    input.moveVector = Vector3.zero;
                // Moves 4 m per second, or 16 when fast, and stops exactly on the target point.
                Vector3 next = Vector3.MoveTowards(transform.position, to, (fast ? fastSpeed : speed) * Time.fixedDeltaTime);
                if (rigid)
                {
                    // Clearing velocity first keeps physics from carrying it past the drift.
                    rigid.velocity = Vector3.zero;
                    rigid.MovePosition(next);
                }
                else
                    transform.position = next;
            }
        }
    }
}
