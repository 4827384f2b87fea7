/*
 * Builds the survivor's sounds, icons, materials, effect prefabs and fireball projectiles from the
 * mod asset bundle and from cloned base-game prefabs, and publishes them as static fields for the
 * rest of the mod. The loaders log a failed load and return null instead of throwing, so each
 * later step checks its input before adding components. Effects are bundle prefabs with flicker,
 * fade and lightning-arc components added on top. Both fireballs start as networked clones of the
 * Lemurian fireball and are stripped of its single-target impact and damage-over-time zone. They
 * are then rebuilt with new explosion, damage, ghost and ground-fire settings.
 */
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using RoR2;
using RoR2.Projectile;
using RoR2BepInExPack;
using R2API;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeAssets
    {
        /// <summary>
        /// Prefabs taken from the bundle as they are, with flicker or arc components added on top;
        /// each is null when the bundle lacks it.
        /// </summary>
        public static GameObject bladeCurrentPrefab;
        public static GameObject bladeFirePrefab;
        public static GameObject chidoriPrefab;
        public static GameObject stormCloudPrefab;
        public static GameObject dashTrailPrefab;

        /// <summary>
        /// Effect prefabs built through LoadEffect or LoadScaledEffect, except kirinCloudEffect,
        /// which is cloned from stormCloudPrefab; each stays null if its asset is missing.
        /// </summary>
        public static GameObject hitSparkEffect;
        public static GameObject boltImpactEffect;
        public static GameObject mouthFireEffect;
        public static GameObject fireBlastEffect;
        public static GameObject groundFireEffect;
        public static GameObject chidoriBurstEffect;
        public static GameObject kirinMarkEffect;
        public static GameObject kirinCloudEffect;
        public static GameObject kirinDragonEffect;
        public static GameObject kirinStrikeEffect;

        /// <summary>
        /// Networked clones of the Lemurian fireball; null when the base-game asset cannot be
        /// loaded.
        /// </summary>
        public static GameObject fireballProjectile;
        public static GameObject greatFireballProjectile;

        public static Material bladeTrailMaterial;
        public static Material bladeTrailFireMaterial;
        public static Material bladeTrailDarkMaterial;
        public static Material arcMaterial;
        public static Material darkArcMaterial;
        public static Material kirinMaterial;
        public static Material ghostMaterial;
        public static Material wingTrailMaterial;

        public static Sprite fireNatureIcon;
        public static Sprite lightningNatureIcon;

        public static NetworkSounds kusanagiHitSound;
        public static NetworkSounds bladeLightningHitSound;
        public static NetworkSounds boltSound;
        public static NetworkSounds kirinStrikeSound;
        public static NetworkSounds groundFireSound;

        /// <summary>
        /// Set by Init before any loading; LoadPrefab, LoadMaterial and LoadEffect all read it, so
        /// calling them before Init fails.
        /// </summary>
        internal static AssetBundle bundle;

        /// <summary>
        /// Call this before reading any field here, since the fields are only filled by this call.
        /// </summary>
        public static void Init(AssetBundle assetBundle)
        {
            // Stored first because every helper below loads from this static field rather than
            // from the parameter.
            bundle = assetBundle;

            // Each sound name from SasukeSounds is passed to Content.CreateAndAddNetworkSounds,
            // and the returned NetworkSounds is kept for playback code.
            kusanagiHitSound = Content.CreateAndAddNetworkSounds(SasukeSounds.kusanagiHit);
            bladeLightningHitSound = Content.CreateAndAddNetworkSounds(SasukeSounds.bladeLightningHit);
            boltSound = Content.CreateAndAddNetworkSounds(SasukeSounds.stormBolt);
            kirinStrikeSound = Content.CreateAndAddNetworkSounds(SasukeSounds.kirinStrike);
            groundFireSound = Content.CreateAndAddNetworkSounds(SasukeSounds.groundFire);

            fireNatureIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenFireNatureIcon");
            lightningNatureIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenLightningNatureIcon");

            // Order matters: CreateEffects passes arcMaterial into AddArcs, and CreateProjectiles
            // hands fireBlastEffect and hitSparkEffect to the projectiles, so each step needs the
            // one before it.
            LoadMaterials();
            CreateEffects();
            CreateProjectiles();
        }


        /// <summary>
        /// Materials are loaded by name; a missing one is logged and left null.
        /// </summary>
        private static void LoadMaterials()
        {
            bladeTrailMaterial = LoadMaterial("matSasukeShippudenBladeTrail");
            bladeTrailFireMaterial = LoadMaterial("matSasukeShippudenBladeTrailFire");
            bladeTrailDarkMaterial = LoadMaterial("matSasukeShippudenBladeTrailDark");
            arcMaterial = LoadMaterial("matSasukeShippudenArc");
            darkArcMaterial = LoadMaterial("matSasukeShippudenDarkArc");
            kirinMaterial = LoadMaterial("matSasukeShippudenKirin");
            ghostMaterial = LoadMaterial("matSasukeShippudenGhost");
            wingTrailMaterial = LoadMaterial("matCursedSealWingTrail");
        }

        private static void CreateEffects()
        {
            // Persistent blade aura with three segment arcs reaching 0.2 to 0.5; the -1 arc
            // lifetime makes AddArcs pick the 0.05 s interval.
            bladeCurrentPrefab = LoadPrefab("SasukeShippudenBladeCurrent");
            AddArcs(bladeCurrentPrefab, LightningArcs.Shape.Segment, 3,
                0.2f, 0.5f, 0.025f, -1f, arcMaterial);
            LightFlicker.AddTo(bladeCurrentPrefab);

            bladeFirePrefab = LoadPrefab("SasukeShippudenBladeFire");
            // FireFlicker is added only when the prefab has a Light somewhere below it, inactive
            // children included.
            if (bladeFirePrefab && bladeFirePrefab.GetComponentInChildren<Light>(true))
            {
                bladeFirePrefab.AddComponent<FireFlicker>();
            }

            chidoriPrefab = LoadPrefab("SasukeShippudenChidori");
            AddArcs(chidoriPrefab, LightningArcs.Shape.Sphere, 6,
                0.25f, 0.6f, 0.03f, -1f, arcMaterial);
            LightFlicker.AddTo(chidoriPrefab);

            stormCloudPrefab = LoadPrefab("SasukeShippudenStormCloud");
            LightFlicker.AddTo(stormCloudPrefab);

            dashTrailPrefab = LoadPrefab("SasukeShippudenDashTrail");

            // Loaded without LoadScaledEffect, so EffectComponent.applyScale keeps whatever the
            // bundle prefab sets.
            hitSparkEffect = LoadEffect("SasukeShippudenHitSpark", 1f);

            // Scaled effect with SkyBolts and five sphere arcs that expire after 0.3 s; the
            // positive lifetime makes AddArcs pick the 0.04 s interval.
            boltImpactEffect = LoadScaledEffect("SasukeShippudenBoltImpact", 1.2f);
            if (boltImpactEffect)
            {
                boltImpactEffect.AddComponent<SkyBolts>();
                AddArcs(boltImpactEffect, LightningArcs.Shape.Sphere, 5,
                    0.5f, 1.1f, 0.05f, 0.3f, arcMaterial);
                LightFade.AddTo(boltImpactEffect, 0.3f);
            }

            // The third argument, true, is the parentToTransform flag forwarded to
            // Asset.LoadEffect; the other effects here pass false.
            mouthFireEffect = LoadEffect("SasukeShippudenMouthFire", 1.2f, true);
            if (mouthFireEffect)
            {
                LightFade.AddTo(mouthFireEffect, 0.3f);
            }

            // The sound name is forwarded to Asset.LoadEffect; this is also the explosion effect
            // both fireball projectiles use.
            fireBlastEffect = LoadScaledEffect("SasukeShippudenFireBlast", 2.0f, SasukeSounds.fireBlast);
            if (fireBlastEffect)
            {
                LightFade.AddTo(fireBlastEffect, 0.8f);
            }

            groundFireEffect = LoadScaledEffect("SasukeShippudenFireGround", 4.5f);
            if (groundFireEffect)
            {
                // The flicker lifetime of 3.5 s and the loop duration of 3 s both fall inside the
                // 4.5 s DestroyOnTimer lifetime set above.
                var flicker = groundFireEffect.AddComponent<FireFlicker>();
                flicker.lifetime = 3.5f;

                var loop = groundFireEffect.AddComponent<LoopFor>();
                loop.duration = 3f;
            }

            chidoriBurstEffect = LoadScaledEffect("SasukeShippudenChidoriBurst", 1.2f, SasukeSounds.chidoriBlast);
            if (chidoriBurstEffect)
            {
                AddArcs(chidoriBurstEffect, LightningArcs.Shape.Sphere, 6,
                    0.5f, 1.1f, 0.05f, 0.3f, arcMaterial);
                LightFade.AddTo(chidoriBurstEffect, 0.35f);
            }

            kirinMarkEffect = LoadScaledEffect("SasukeShippudenKirinMark", 1.2f);
            if (kirinMarkEffect)
            {
                kirinMarkEffect.AddComponent<LoopFor>().duration = 0.6f;
                AddArcs(kirinMarkEffect, LightningArcs.Shape.Sphere, 4,
                    0.4f, 0.9f, 0.03f, -1f, arcMaterial);
            }

            // Must come after stormCloudPrefab is loaded above; CreateKirinCloud returns null if
            // that load failed.
            kirinCloudEffect = CreateKirinCloud();

            // Plays a base-game sound event by name instead of one from SasukeSounds; lifetime 3
            // s, not scaled.
            kirinDragonEffect = LoadEffect("SasukeShippudenKirinDragon", 3f, false, "Play_magmaWorm_spawn_VO");
            if (kirinDragonEffect)
            {
                kirinDragonEffect.AddComponent<KirinDragon>();
            }

            kirinStrikeEffect = LoadScaledEffect("SasukeShippudenKirinStrike", 2.5f);
            if (kirinStrikeEffect)
            {
                kirinStrikeEffect.AddComponent<SkyBolts>();
                // Eight arcs, the most of any effect here, each lasting 0.5 s.
                AddArcs(kirinStrikeEffect, LightningArcs.Shape.Sphere, 8,
                    0.5f, 1.05f, 0.08f, 0.5f, arcMaterial);
                LightFade.AddTo(kirinStrikeEffect, 0.6f);
            }
        }

        /// <summary>
        /// Builds the Kirin storm cloud effect as an unnetworked clone of stormCloudPrefab, so the
        /// shared prefab keeps its own settings; returns null if the source is missing.
        /// </summary>
        private static GameObject CreateKirinCloud()
        {
            if (!stormCloudPrefab)
            {
                return null;
            }

            var cloud = PrefabAPI.InstantiateClone(stormCloudPrefab, "SasukeShippudenKirinCloud", false);

            var systems = cloud.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var system in systems)
            {
                // ParticleSystem.main is a struct wrapper that writes through to its system, so
                // setting prewarm on the local copy still takes effect; prewarm makes looping
                // systems start as if already running.
                var main = system.main;
                main.prewarm = true;
            }

            // Destroyed after 10 s; the LoopFor added below keeps its default duration.
            var timer = cloud.AddComponent<DestroyOnTimer>();
            timer.duration = 10f;

            cloud.AddComponent<NetworkIdentity>();

            var attributes = cloud.AddComponent<VFXAttributes>();
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            attributes.DoNotPool = true;

            // applyScale is on so the cloud takes the scale given at spawn, and the cloud is
            // neither moved to nor parented under the referenced transform, so it stays where it
            // was spawned.
            var component = cloud.AddComponent<EffectComponent>();
            component.applyScale = true;
            component.positionAtReferencedTransform = false;
            component.parentToReferencedTransform = false;
            component.soundName = "";

            cloud.AddComponent<LoopFor>();

            // Handed to Content.CreateAndAddEffectDef only once every component above is in place.
            Content.CreateAndAddEffectDef(cloud);
            
            return cloud;
        }

        /// <summary>
        /// Loads a GameObject by name from the stored bundle; on failure it logs the asset name
        /// with the bundle name and returns null rather than throwing.
        /// </summary>
        internal static GameObject LoadPrefab(string name)
        {
            GameObject prefab = bundle.LoadAsset<GameObject>(name);
            if (!prefab)
            {
                Log.ErrorAssetBundle(name, bundle.name);
            }
            return prefab;
        }

        /// <summary>
        /// Same pattern as LoadPrefab, for materials.
        /// </summary>
        internal static Material LoadMaterial(string name)
        {
            Material material = bundle.LoadAsset<Material>(name);
            if (!material)
            {
                Log.ErrorAssetBundle(name, bundle.name);
            }
            return material;
        }

        /// <summary>
        /// Relies on the prefab from Asset.LoadEffect already carrying DestroyOnTimer and
        /// VFXAttributes; it overrides the timer with lifetime and turns pooling off, and a null
        /// result is returned untouched.
        /// </summary>
        internal static GameObject LoadEffect(string name, float lifetime, bool parentToTransform = false, string sound = "")
        {
            GameObject effect = Asset.LoadEffect(bundle, name, sound, parentToTransform);
            if (effect)
            {
                effect.GetComponent<DestroyOnTimer>().duration = lifetime;

                VFXAttributes component = effect.GetComponent<VFXAttributes>();
                component.DoNotPool = true;
            }
            return effect;
        }

        /// <summary>
        /// LoadEffect with parenting off, then EffectComponent.applyScale set to true so the
        /// spawn's scale is used; for example, groundFireEffect gets a 4.5 s lifetime and scales at
        /// spawn.
        /// </summary>
        internal static GameObject LoadScaledEffect(string name, float lifetime, string sound = "")
        {
            GameObject effect = LoadEffect(name, lifetime, false, sound);
            if (effect)
            {
                effect.GetComponent<EffectComponent>().applyScale = true;
            }
            return effect;
        }

        /// <summary>
        /// Adds and configures one LightningArcs component; a null prefab is skipped, so callers
        /// can pass the result of a failed load.
        /// </summary>
        internal static void AddArcs(GameObject prefab, LightningArcs.Shape shape, int count,
            float reachMin, float reachMax, float width, float lifetime, Material material)
        {
            if (!prefab)
            {
                return;
            }

            LightningArcs arcs = prefab.AddComponent<LightningArcs>();
            arcs.shape = shape;
            arcs.count = count;
            arcs.reachMin = reachMin;
            arcs.reachMax = reachMax;
            arcs.width = width;
            arcs.lifetime = lifetime;
            // The interval depends on lifetime: a positive lifetime such as 0.3 gives 0.04, while
            // zero or the -1 used for persistent prefabs gives 0.05.
            arcs.interval = lifetime > 0f ? 0.04f : 0.05f;
            arcs.material = material;
            // Only darkArcMaterial forces a white color; other materials keep the component's
            // default color.
            if (material == darkArcMaterial)
            {
                arcs.color = Color.white;
            }
        }

        /// <summary>
        /// Adds DetachParticleOnDestroyAndEndEmission to the child at the given path only if that
        /// child exists and has a ParticleSystem; missing children are ignored.
        /// </summary>
        internal static void LeaveBehind(GameObject prefab, string child)
        {
            Transform target = prefab.transform.Find(child);
            if (target && target.GetComponent<ParticleSystem>())
            {
                target.gameObject.AddComponent<DetachParticleOnDestroyAndEndEmission>().particleSystem = target.GetComponent<ParticleSystem>();
            }
        }

        /// <summary>
        /// Both ghosts come from the same fireball bundle prefab, at scale 1.3 here and 4.5 for the
        /// great fireball, with Wake and Embers passed to LeaveBehind.
        /// </summary>
        private static void CreateProjectiles()
        {
            GameObject ghost = Ghost("SasukeShippudenFireball", "SasukeShippudenFireballGhost", 1.3f, "Wake", "Embers");
            if (ghost)
            {
                ghost.AddComponent<ScaleIn>();
            }

            // Radius 6, speed 70, a 1.5 s fuse (ProjectileSimple gets 2.0 s), a collider of at
            // least 0.8, GenericSecondary plus ignite, and ground fire on.
            fireballProjectile = CreateFireProjectile("SasukeShippudenFireballProjectile", ghost,
                6f, 70f, 1.5f, DamageTypeCombo.GenericSecondary, 0.8f, true);

            CreateGreatFireballProjectile();
        }

        /// <summary>
        /// Builds an unnetworked clone of a bundle prefab to serve as a projectile ghost; it
        /// returns null when the source is missing, and CloneVanillaProjectile then keeps the
        /// vanilla ghost.
        /// </summary>
        internal static GameObject Ghost(string name, string cloneName, float scale, params string[] leaveBehind)
        {
            GameObject source = LoadPrefab(name);
            if (!source)
            {
                return null;
            }

            GameObject ghost = PrefabAPI.InstantiateClone(source, cloneName, false);
            // Fixed uniform scale; inheritScaleFromProjectile is switched off so the projectile's
            // scale is not applied to the ghost.
            ghost.transform.localScale = Vector3.one * scale;
            ghost.AddComponent<ProjectileGhostController>().inheritScaleFromProjectile = false;

            VFXAttributes attributes = ghost.AddComponent<VFXAttributes>();
            attributes.DoNotPool = true;
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;

            foreach (string child in leaveBehind)
            {
                LeaveBehind(ghost, child);
            }

            if (ghost.GetComponentInChildren<Light>(true))
            {
                ghost.AddComponent<FireFlicker>();
            }

            return ghost;
        }

        /// <summary>
        /// Clones the Lemurian fireball and rebuilds it as an exploding fire projectile,
        /// registering it with Content only after all changes; returns null if the base-game prefab
        /// cannot be loaded.
        /// </summary>
        internal static GameObject CreateFireProjectile(string name, GameObject ghost,
            float radius, float speed, float lifetime,
            DamageTypeCombo damageType, float colliderRadius, bool groundFire)
        {
            GameObject projectile = CloneVanillaProjectile(GameAssetPathsBetter.RoR2_Base_LemurianBruiser.LemurianBigFireball_prefab, name, ghost);
            if (!projectile)
            {
                return null;
            }

            // Removes the vanilla single-target hit and damage zone, including any on inactive
            // children.
            DestroyAll<ProjectileSingleTargetImpact>(projectile);
            DestroyAll<ProjectileDotZone>(projectile);

            // Reused if present and added otherwise, so the settings below apply either way.
            ProjectileImpactExplosion impact = projectile.GetComponent<ProjectileImpactExplosion>();
            if (!impact)
            {
                impact = projectile.AddComponent<ProjectileImpactExplosion>();
            }
            impact.blastRadius = radius;
            impact.blastDamageCoefficient = 1f;
            impact.blastProcCoefficient = 1f;
            // With FalloffModel.None, every target inside the radius takes the full blast.
            impact.falloffModel = BlastAttack.FalloffModel.None;
            impact.destroyOnEnemy = true;
            impact.destroyOnWorld = true;
            impact.impactOnWorld = true;
            impact.timerAfterImpact = false;
            // With timerAfterImpact off, the explosion fires on enemy or world contact, or when
            // this lifetime runs out.
            impact.lifetime = lifetime;
            impact.fireChildren = false;
            impact.childrenProjectilePrefab = null;
            impact.applyDot = false;
            impact.explosionEffect = fireBlastEffect;
            impact.impactEffect = null;
            impact.blastImpactEffect = null;

            ProjectileSimple simple = projectile.GetComponent<ProjectileSimple>();
            if (simple)
            {
                simple.desiredForwardSpeed = speed;
                // Half a second longer than the explosion fuse, so the fuse runs out first; for
                // example, a 1.5 s fuse gives 2.0 s here.
                simple.lifetime = lifetime + 0.5f;
            }

            SphereCollider collider = projectile.GetComponent<SphereCollider>();
            if (collider)
            {
                // Only grows the collider: a radius of 0.5 becomes 0.8, while 1.0 stays 1.0.
                collider.radius = Mathf.Max(collider.radius, colliderRadius);
            }

            ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
            if (damage)
            {
                // Replaces the vanilla damage type with the caller's combo plus IgniteOnHit.
                damage.damageType = SasukeDamage.Burning(damageType);
            }

            // Runs after the damage type is set because Mark writes into the same ProjectileDamage
            // field; the reverse order would overwrite the fire tag.
            SasukeDamage.Mark(projectile, SasukeDamage.fire);

            if (groundFire)
            {
                projectile.AddComponent<GroundFireSource>();
            }

            Content.AddProjectilePrefab(projectile);

            return projectile;
        }

        /// <summary>
        /// Builds the large fireball, which keeps flying through enemies, damages them along its
        /// path with an overlap attack and explodes with upward force; greatFireballProjectile
        /// stays null if the clone fails.
        /// </summary>
        private static void CreateGreatFireballProjectile()
        {
            GameObject ghost = Ghost("SasukeShippudenFireball", "SasukeShippudenGreatFireballGhost", 4.5f, "Wake", "Embers");
            if (ghost)
            {
                ghost.AddComponent<ScaleIn>();
            }

            GameObject projectile = CloneVanillaProjectile(GameAssetPathsBetter.RoR2_Base_LemurianBruiser.LemurianBigFireball_prefab, "SasukeShippudenGreatFireballProjectile", ghost);
            if (!projectile)
            {
                return;
            }

            DestroyAll<ProjectileSingleTargetImpact>(projectile);
            DestroyAll<ProjectileDotZone>(projectile);
            // All colliders are removed, so contacts have to come from GreatFireballWorldHit and
            // from the overlap hitbox added below.
            DestroyAll<Collider>(projectile);

            projectile.AddComponent<GreatFireballWorldHit>();

            // Shared by the explosion fuse and ProjectileSimple; at speed 32 the fireball covers
            // about 45 units before the fuse ends (32 × 1.40625 = 45).
            float explosiveFireballLifetime = 1.40625f;

            ProjectileImpactExplosion impact = projectile.GetComponent<ProjectileImpactExplosion>();
            if (!impact)
            {
                impact = projectile.AddComponent<ProjectileImpactExplosion>();
            }
            impact.blastRadius = 12f;
            impact.blastDamageCoefficient = 1f;
            impact.blastProcCoefficient = 1f;
            impact.falloffModel = BlastAttack.FalloffModel.None;
            // destroyOnEnemy is off, so hitting an enemy does not end the projectile.
            impact.destroyOnEnemy = false;
            impact.destroyOnWorld = true;
            impact.timerAfterImpact = false;
            impact.lifetime = explosiveFireballLifetime;
            impact.fireChildren = false;
            impact.childrenProjectilePrefab = null;
            impact.applyDot = false;
            // Adds an upward force of 800 to the blast.
            impact.bonusBlastForce = Vector3.up * 800f;
            impact.explosionEffect = fireBlastEffect;
            impact.impactEffect = null;
            impact.blastImpactEffect = null;

            ProjectileSimple simple = projectile.GetComponent<ProjectileSimple>();
            if (simple)
            {
                simple.desiredForwardSpeed = 32f;
                simple.lifetime = explosiveFireballLifetime + 0.5f;
            }

            // The child hitbox is scaled to 6 on each axis, is placed on the projectile layer, and
            // being a child it also scales with the projectile.
            GameObject hitBoxObject = new GameObject("GreatFireballHitbox");
            hitBoxObject.transform.SetParent(projectile.transform, false);
            float greatFireballHitboxScale = 2f * 3f;
            hitBoxObject.transform.localScale = new Vector3(greatFireballHitboxScale, greatFireballHitboxScale, greatFireballHitboxScale);
            hitBoxObject.layer = LayerIndex.projectile.intVal;

            HitBox hitBox = hitBoxObject.AddComponent<HitBox>();

            // The group lists that single hitbox for the ProjectileOverlapAttack added on the same
            // object.
            HitBoxGroup hitBoxGroup = projectile.AddComponent<HitBoxGroup>();
            hitBoxGroup.groupName = "GreatFireball";
            hitBoxGroup.hitBoxes = new HitBox[] { hitBox };

            ProjectileOverlapAttack overlap = projectile.AddComponent<ProjectileOverlapAttack>();
            // Each hit deals 0.375 of the projectile's damage, at a fire frequency of 30 and up to
            // 100 targets per check.
            overlap.damageCoefficient = 0.375f;
            overlap.overlapProcCoefficient = 1f;
            overlap.maximumOverlapTargets = 100;
            overlap.resetInterval = -1f;
            overlap.fireFrequency = 30f;
            overlap.impactEffect = hitSparkEffect;
            overlap.forceVector = Vector3.zero;
            overlap.pushAwayForce = 600f;

            ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
            if (damage)
            {
                damage.damageType = SasukeDamage.Burning(DamageTypeCombo.GenericSecondary);
            }

            SasukeDamage.Mark(projectile, SasukeDamage.fire);

            GroundFireSource groundFireSource = projectile.AddComponent<GroundFireSource>();
            // Ground fire values are given as products: damage coefficient 8 (4 × 2), radius 9 and
            // reach 5.25 (3.5 × 1.5).
            groundFireSource.damageCoefficient = 4f * 2.0f;
            groundFireSource.radius = 9f;
            groundFireSource.reach = 3.5f * 1.5f;

            Content.AddProjectilePrefab(projectile);

            // Assigned only after every step has succeeded, so the field stays null if the clone
            // failed.
            greatFireballProjectile = projectile;
        }

        /// <summary>
        /// Loads a base-game prefab by address and makes a networked clone under the new name;
        /// returns null if the load fails.
        /// </summary>
        private static GameObject CloneVanillaProjectile(string address, string name, GameObject ghost)
        {
            GameObject source = LoadVanillaAsset<GameObject>(address);
            if (!source)
            {
                return null;
            }

            GameObject projectile = PrefabAPI.InstantiateClone(source, name, true);

            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            if (controller && ghost)
            {
                controller.ghostPrefab = ghost;

                // Reflection finds whichever of the two address field names ProjectileController
                // has and sets it to an empty reference, so only the ghostPrefab assigned above is
                // configured.
                var field = typeof(ProjectileController).GetField("ghostPrefabAddress")
                    ?? typeof(ProjectileController).GetField("ghostPrefabReference");

                field?.SetValue(controller, new AssetReferenceT<GameObject>(string.Empty));
            }

            return projectile;
        }

        private static void DestroyAll<T>(GameObject prefab) where T : Component
        {
            foreach (T component in prefab.GetComponentsInChildren<T>(true))
            {
                // DestroyImmediate with allowDestroyingAssets set to true is needed to remove
                // components from a prefab that is not in a scene.
                Object.DestroyImmediate(component, true);
            }
        }

        public static T LoadVanillaAsset<T>(string guid) where T : Object
        {
            // Blocks until Addressables finishes loading; on failure it logs the address and type
            // name and returns null.
            T asset = Addressables.LoadAssetAsync<T>(guid).WaitForCompletion();
            if (!asset)
            {
                Log.Error($"Could not load vanilla asset {guid} as {typeof(T).Name}");
            }
            return asset;
        }
    }
}
