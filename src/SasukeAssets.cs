/*
 * Loads the survivor's assets from the given asset bundle once at startup and keeps them in static
 * fields for other code to read. Init stores the bundle first, because the private loaders all
 * read that field. It then registers the network sounds, loads two sprites, and builds materials,
 * effects and projectiles in that order. The order matters: effects pass arcMaterial to AddArcs,
 * the Kirin cloud is cloned from the storm cloud prefab, and both fire projectiles use
 * fireBlastEffect, with the great fireball also using hitSparkEffect. Projectiles are made by
 * cloning a base-game Lemurian fireball through Addressables and then replacing its components and
 * its ghost.
 */
using R2API;
using RoR2;
using RoR2BepInExPack;
using RoR2.Projectile;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeAssets
    {
        /// <summary>
        /// Effect and projectile prefabs filled in by CreateEffects and CreateProjectiles. Any of
        /// them can be null when its asset failed to load, because the loaders log the failure and
        /// return null instead of throwing.
        /// </summary>
        public static GameObject bladeCurrentPrefab;
        public static GameObject bladeFirePrefab;
        public static GameObject chidoriPrefab;
        public static GameObject stormCloudPrefab;
        public static GameObject dashTrailPrefab;
        public static GameObject mandaPrefab;
        public static GameObject summonSmokeEffect;
        public static GameObject snakeDustEffect;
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
        public static GameObject eisoBlastEffect;
        public static GameObject eisoBranchEffect;
        public static GameObject fireballProjectile;
        public static GameObject greatFireballProjectile;

        /// <summary>
        /// Loaded by LoadMaterials. CreateEffects passes arcMaterial to every arc set it adds, and
        /// AddArcs gives arcs a white colour only when they use darkArcMaterial.
        /// </summary>
        public static Material bladeTrailMaterial;
        public static Material bladeTrailFireMaterial;
        public static Material bladeTrailDarkMaterial;
        public static Material arcMaterial;
        public static Material darkArcMaterial;
        public static Material kirinMaterial;
        public static Material ghostMaterial;
        public static Material wingTrailMaterial;
        public static Material spearCoreMaterial;
        public static Material spearGlowMaterial;

        public static Sprite fireNatureIcon;
        public static Sprite lightningNatureIcon;

        /// <summary>
        /// Created from SasukeSounds names and registered with the content module in Init.
        /// </summary>
        public static NetworkSounds kusanagiHitSound;
        public static NetworkSounds bladeLightningHitSound;
        public static NetworkSounds boltSound;
        public static NetworkSounds kirinStrikeSound;
        public static NetworkSounds groundFireSound;

        /// <summary>
        /// Set at the start of Init and read by LoadPrefab, LoadMaterial and LoadEffect, so calling
        /// those loaders before Init dereferences a null bundle.
        /// </summary>
        internal static AssetBundle bundle;

        /// <summary>
        /// Must run before anything reads the static fields. A second call would run every Content
        /// registration again.
        /// </summary>
        public static void Init(AssetBundle assetBundle)
        {
            // Stored before any load, because the loaders read this field and not the parameter.
            bundle = assetBundle;

            kusanagiHitSound = Content.CreateAndAddNetworkSounds(SasukeSounds.kusanagiHit);
            bladeLightningHitSound = Content.CreateAndAddNetworkSounds(SasukeSounds.bladeLightningHit);
            boltSound = Content.CreateAndAddNetworkSounds(SasukeSounds.stormBolt);
            kirinStrikeSound = Content.CreateAndAddNetworkSounds(SasukeSounds.kirinStrike);
            groundFireSound = Content.CreateAndAddNetworkSounds(SasukeSounds.groundFire);

            fireNatureIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenFireNatureIcon");
            lightningNatureIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenLightningNatureIcon");

            // Fields are read when each later step runs, so swapping these calls would hand
            // AddArcs a null arcMaterial and give the projectiles a null fireBlastEffect.
            LoadMaterials();
            CreateEffects();
            CreateProjectiles();
        }

        /// <summary>
        /// A missing material is logged with the bundle name and leaves its field null, and loading
        /// continues with the rest.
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
            spearCoreMaterial = LoadMaterial("matSasukeShippudenSpearCore");
            spearGlowMaterial = LoadMaterial("matSasukeShippudenSpearGlow");
        }

        /// <summary>
        /// Each effect is loaded and then given extra runtime components: lightning arcs, light
        /// flicker or fade, SkyBolts, LoopFor, or a component specific to that effect. The lifetime
        /// passed to the loader becomes the DestroyOnTimer duration, so it caps how long every
        /// added component can run.
        /// </summary>
        private static void CreateEffects()
        {
            bladeCurrentPrefab = LoadPrefab("SasukeShippudenBladeCurrent");
            // A lifetime of -1 makes AddArcs choose a 0.05 s interval. The burst effects further
            // down pass positive lifetimes such as 0.3, which give 0.04 s.
            AddArcs(bladeCurrentPrefab, LightningArcs.Shape.Segment, 3, 0.2f, 0.5f, 0.025f, -1f, arcMaterial);
            LightFlicker.AddTo(bladeCurrentPrefab);

            bladeFirePrefab = LoadPrefab("SasukeShippudenBladeFire");
            // Flicker is added only when a Light exists somewhere under the prefab, inactive
            // children included.
            if (bladeFirePrefab && bladeFirePrefab.GetComponentInChildren<Light>(true)) bladeFirePrefab.AddComponent<FireFlicker>();

            chidoriPrefab = LoadPrefab("SasukeShippudenChidori");
            AddArcs(chidoriPrefab, LightningArcs.Shape.Sphere, 6, 0.25f, 0.6f, 0.03f, -1f, arcMaterial);
            LightFlicker.AddTo(chidoriPrefab);

            stormCloudPrefab = LoadPrefab("SasukeShippudenStormCloud");
            LightFlicker.AddTo(stormCloudPrefab);

            dashTrailPrefab = LoadPrefab("SasukeShippudenDashTrail");
            // Both prefabs are used as loaded, with no added components.
            mandaPrefab = LoadPrefab("SasukeManda");

            // Scaled effects set applyScale so the scale given at spawn sizes them. The hit spark
            // uses the plain loader and lives one second.
            summonSmokeEffect = LoadScaledEffect("SasukeShippudenSummonSmoke", 2f);
            snakeDustEffect = LoadScaledEffect("SasukeShippudenSnakeDust", 2f);
            hitSparkEffect = LoadEffect("SasukeShippudenHitSpark", 1f);

            boltImpactEffect = LoadScaledEffect("SasukeShippudenBoltImpact", 1.2f);
            // Extra components are added only when the load succeeded, because AddComponent on a
            // null reference would throw.
            if (boltImpactEffect)
            {
                boltImpactEffect.AddComponent<SkyBolts>();
                AddArcs(boltImpactEffect, LightningArcs.Shape.Sphere, 5, 0.5f, 1.1f, 0.05f, 0.3f, arcMaterial);
                LightFade.AddTo(boltImpactEffect, 0.3f);
            }

            // This is the only effect here whose parentToTransform argument is true.
            mouthFireEffect = LoadEffect("SasukeShippudenMouthFire", 1.2f, true);
            if (mouthFireEffect) LightFade.AddTo(mouthFireEffect, 0.3f);

            // fireBlastEffect also becomes the explosion effect of both fire projectiles, so
            // changing its lifetime or sound changes theirs too.
            fireBlastEffect = LoadScaledEffect("SasukeShippudenFireBlast", 2f, SasukeSounds.fireBlast);
            if (fireBlastEffect) LightFade.AddTo(fireBlastEffect, 0.8f);

            groundFireEffect = LoadScaledEffect("SasukeShippudenFireGround", 4.5f);
            if (groundFireEffect)
            {
                // The 3.5 s flicker and the 3 s LoopFor both fit inside the 4.5 s lifetime. A
                // longer value would be cut off when DestroyOnTimer removes the object.
                groundFireEffect.AddComponent<FireFlicker>().lifetime = 3.5f;
                groundFireEffect.AddComponent<LoopFor>().duration = 3f;
            }

            chidoriBurstEffect = LoadScaledEffect("SasukeShippudenChidoriBurst", 1.2f, SasukeSounds.chidoriBlast);
            if (chidoriBurstEffect)
            {
                AddArcs(chidoriBurstEffect, LightningArcs.Shape.Sphere, 6, 0.5f, 1.1f, 0.05f, 0.3f, arcMaterial);
                LightFade.AddTo(chidoriBurstEffect, 0.35f);
            }

            kirinMarkEffect = LoadScaledEffect("SasukeShippudenKirinMark", 1.2f);
            if (kirinMarkEffect)
            {
                kirinMarkEffect.AddComponent<LoopFor>().duration = 0.6f;
                AddArcs(kirinMarkEffect, LightningArcs.Shape.Sphere, 4, 0.4f, 0.9f, 0.03f, -1f, arcMaterial);
            }

            // Depends on stormCloudPrefab having been loaded above; the result is null when the
            // storm cloud failed to load.
            kirinCloudEffect = CreateKirinCloud();

            kirinDragonEffect = LoadEffect("SasukeShippudenKirinDragon", 3f, false, SasukeSounds.kirinRoar);
            if (kirinDragonEffect) kirinDragonEffect.AddComponent<KirinDragon>();

            kirinStrikeEffect = LoadScaledEffect("SasukeShippudenKirinStrike", 2.5f);
            if (kirinStrikeEffect)
            {
                kirinStrikeEffect.AddComponent<SkyBolts>();
                AddArcs(kirinStrikeEffect, LightningArcs.Shape.Sphere, 8, 0.5f, 1.05f, 0.08f, 0.5f, arcMaterial);
                LightFade.AddTo(kirinStrikeEffect, 0.6f);
            }

            eisoBlastEffect = LoadScaledEffect("SasukeShippudenEisoBlast", 1.4f, SasukeSounds.kirinStrike);
            if (eisoBlastEffect)
            {
                AddArcs(eisoBlastEffect, LightningArcs.Shape.Sphere, 8, 0.4f, 1f, 0.06f, 0.45f, arcMaterial);
                LightFade.AddTo(eisoBlastEffect, 0.55f);
            }

            // Short 0.6 s lifetime, and it reuses the blade lightning hit sound name.
            eisoBranchEffect = LoadEffect("SasukeShippudenEisoBranch", 0.6f, false, SasukeSounds.bladeLightningHit);
            if (eisoBranchEffect)
            {
                eisoBranchEffect.AddComponent<EisoBranch>();
                LightFade.AddTo(eisoBranchEffect, 0.3f);
            }
        }

        /// <summary>
        /// Builds an effect by hand instead of through Asset.LoadEffect. It clones the storm cloud
        /// without network registration (third argument false), adds DestroyOnTimer, VFXAttributes,
        /// EffectComponent and LoopFor, and then registers an EffectDef. With the 10 s timer, the
        /// cloud lasts at most ten seconds after it spawns.
        /// </summary>
        private static GameObject CreateKirinCloud()
        {
            if (!stormCloudPrefab) return null;

            GameObject prefab = PrefabAPI.InstantiateClone(stormCloudPrefab, "SasukeShippudenKirinCloud", false);
            // Prewarm is set on every particle system, inactive children included, so each one
            // starts as if it had already been running.
            foreach (var particles in prefab.GetComponentsInChildren<ParticleSystem>(true))
            {
                var main = particles.main;
                main.prewarm = true;
            }

            prefab.AddComponent<DestroyOnTimer>().duration = 10f;
            prefab.AddComponent<UnityEngine.Networking.NetworkIdentity>();
            var attributes = prefab.AddComponent<VFXAttributes>();
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            attributes.DoNotPool = true;
            var effect = prefab.AddComponent<EffectComponent>();
            effect.applyScale = true;
            // Both reference-transform flags are off, so the cloud stays where it is spawned.
            // applyScale lets the spawn call size it.
            effect.positionAtReferencedTransform = false;
            effect.parentToReferencedTransform = false;
            effect.soundName = "";
            // LoopFor keeps its default duration here, unlike the ground fire and Kirin mark,
            // which set one.
            prefab.AddComponent<LoopFor>();

            Content.CreateAndAddEffectDef(prefab);
            return prefab;
        }

        /// <summary>
        /// Returns null and logs the asset and bundle names when the bundle has no GameObject by
        /// that name, so callers check the result before use.
        /// </summary>
        internal static GameObject LoadPrefab(string name)
        {
            var prefab = bundle.LoadAsset<GameObject>(name);
            if (!prefab) Log.ErrorAssetBundle(name, bundle.name);
            return prefab;
        }

        internal static Material LoadMaterial(string name)
        {
            var material = bundle.LoadAsset<Material>(name);
            if (!material) Log.ErrorAssetBundle(name, bundle.name);
            return material;
        }

        /// <summary>
        /// Wraps Asset.LoadEffect, then sets the DestroyOnTimer duration to lifetime and turns off
        /// pooling. It expects the returned effect to carry both DestroyOnTimer and VFXAttributes.
        /// </summary>
        internal static GameObject LoadEffect(string name, float lifetime = 1f, bool parentToTransform = false, string sound = "")
        {
            var effect = Asset.LoadEffect(bundle, name, sound, parentToTransform);
            if (effect)
            {
                effect.GetComponent<DestroyOnTimer>().duration = lifetime;
                effect.GetComponent<VFXAttributes>().DoNotPool = true;
            }
            return effect;
        }

        /// <summary>
        /// Same as LoadEffect with parentToTransform set to false, plus applyScale so the spawn
        /// scale sizes the effect.
        /// </summary>
        internal static GameObject LoadScaledEffect(string name, float lifetime, string sound = "")
        {
            var effect = LoadEffect(name, lifetime, false, sound);
            if (effect) effect.GetComponent<EffectComponent>().applyScale = true;
            return effect;
        }

        /// <summary>
        /// Adds and configures a LightningArcs component, and returns early for a null prefab so
        /// callers can pass an unchecked load result. The interval depends only on the sign of
        /// lifetime: 0.3 gives 0.04 s, and -1 or 0 gives 0.05 s. When material is darkArcMaterial
        /// the colour is set to white; otherwise the component keeps its own colour.
        /// </summary>
        internal static void AddArcs(GameObject prefab, LightningArcs.Shape shape, int count,
            float reachMin, float reachMax, float width, float lifetime, Material material)
        {
            if (!prefab) return;
            LightningArcs arcs = prefab.AddComponent<LightningArcs>();
            arcs.shape = shape;
            arcs.count = count;
            arcs.reachMin = reachMin;
            arcs.reachMax = reachMax;
            arcs.width = width;
            arcs.lifetime = lifetime;
            arcs.interval = lifetime > 0f ? 0.04f : 0.05f;
            arcs.material = material;
            if (material == darkArcMaterial) arcs.color = Color.white;
        }

        /// <summary>
        /// Looks up child by path under the prefab. If that object has a ParticleSystem, it
        /// attaches a DetachParticleOnDestroyAndEndEmission bound to that system. A missing child,
        /// or one without particles, is skipped.
        /// </summary>
        internal static void LeaveBehind(GameObject prefab, string child)
        {
            var t = prefab.transform.Find(child);
            if (t && t.GetComponent<ParticleSystem>())
                t.gameObject.AddComponent<DetachParticleOnDestroyAndEndEmission>().particleSystem = t.GetComponent<ParticleSystem>();
        }

        /// <summary>
        /// Both fireballs use the same bundle prefab for their ghosts, cloned under different names
        /// and at different scales.
        /// </summary>
        private static void CreateProjectiles()
        {
            var ghost = Ghost("SasukeShippudenFireball", "SasukeShippudenFireballGhost", 1.3f, "Wake", "Embers");
            // When the ghost failed to load it stays null, and CloneVanillaProjectile then leaves
            // the vanilla ghost on the projectile.
            if (ghost) ghost.AddComponent<ScaleIn>();
            fireballProjectile = CreateFireProjectile("SasukeShippudenFireballProjectile", ghost, SasukeStaticValues.fireballRadius, SasukeStaticValues.fireballSpeed, SasukeStaticValues.fireballLifetime, DamageTypeCombo.GenericSecondary, 0.8f, true);

            CreateGreatFireballProjectile();
        }

        /// <summary>
        /// Clones a bundle prefab as a projectile ghost without network registration and sets a
        /// fixed uniform scale, for example 1.3 gives a local scale of (1.3, 1.3, 1.3).
        /// inheritScaleFromProjectile is false, so that scale holds whatever the projectile's scale
        /// is. Named children are handed to LeaveBehind, and flicker is added when any Light is
        /// present. Returns null when the prefab is missing.
        /// </summary>
        internal static GameObject Ghost(string name, string cloneName, float scale, params string[] leaveBehind)
        {
            var prefab = LoadPrefab(name);
            if (!prefab) return null;
            var ghost = PrefabAPI.InstantiateClone(prefab, cloneName, false);
            ghost.transform.localScale = Vector3.one * scale;
            ghost.AddComponent<ProjectileGhostController>().inheritScaleFromProjectile = false;
            var attributes = ghost.AddComponent<VFXAttributes>();
            attributes.DoNotPool = true;
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            foreach (string child in leaveBehind) LeaveBehind(ghost, child);
            if (ghost.GetComponentInChildren<Light>(true)) ghost.AddComponent<FireFlicker>();
            return ghost;
        }

        /// <summary>
        /// Makes a single-hit fire projectile from a clone of the Lemurian big fireball. It removes
        /// the single-target impact and the damage-over-time zone, then sets up one flat,
        /// full-coefficient blast that is destroyed on enemy or world contact. Ignite and the fire
        /// modded type are added to its damage. Returns null when the vanilla asset cannot be
        /// loaded.
        /// </summary>
        internal static GameObject CreateFireProjectile(string name, GameObject ghost, float radius, float speed, float lifetime,
            DamageTypeCombo damageType, float colliderRadius, bool groundFire)
        {
            var prefab = CloneVanillaProjectile(GameAssetPathsBetter.RoR2_Base_LemurianBruiser.LemurianBigFireball_prefab, name, ghost);
            if (!prefab) return null;

            DestroyAll<ProjectileSingleTargetImpact>(prefab);
            DestroyAll<ProjectileDotZone>(prefab);

            ProjectileImpactExplosion explosion = prefab.GetComponent<ProjectileImpactExplosion>();
            // An existing explosion component is reused and a missing one is added, so the
            // settings below apply either way.
            if (!explosion) explosion = prefab.AddComponent<ProjectileImpactExplosion>();
            explosion.blastRadius = radius;
            explosion.blastDamageCoefficient = 1f;
            explosion.blastProcCoefficient = 1f;
            explosion.falloffModel = BlastAttack.FalloffModel.None;
            explosion.destroyOnEnemy = true;
            explosion.destroyOnWorld = true;
            explosion.impactOnWorld = true;
            explosion.timerAfterImpact = false;
            // The explosion timer ends 0.5 s before the ProjectileSimple lifetime set below. For
            // example, lifetime 2 gives an explosion timer of 2 s and a movement lifetime of 2.5
            // s.
            explosion.lifetime = lifetime;
            explosion.fireChildren = false;
            explosion.childrenProjectilePrefab = null;
            explosion.applyDot = false;
            explosion.explosionEffect = fireBlastEffect;
            explosion.impactEffect = null;
            explosion.blastImpactEffect = null;

            ProjectileSimple simple = prefab.GetComponent<ProjectileSimple>();
            if (simple)
            {
                simple.desiredForwardSpeed = speed;
                simple.lifetime = lifetime + 0.5f;
            }

            var collider = prefab.GetComponent<SphereCollider>();
            // The collider only grows. With colliderRadius 0.8, a radius of 0.5 becomes 0.8, while
            // a radius of 1.0 stays 1.0.
            if (collider) collider.radius = Mathf.Max(collider.radius, colliderRadius);

            ProjectileDamage damage = prefab.GetComponent<ProjectileDamage>();
            // Burning must come before Mark. Assigning damageType after Mark would replace the
            // combo and drop the fire tag.
            if (damage) damage.damageType = SasukeDamage.Burning(damageType);
            SasukeDamage.Mark(prefab, SasukeDamage.fire);

            // Uses the GroundFireSource defaults here, unlike the great fireball, which sets its
            // own values.
            if (groundFire) prefab.AddComponent<GroundFireSource>();

            Content.AddProjectilePrefab(prefab);
            return prefab;
        }

        /// <summary>
        /// Builds a piercing fireball. Every collider is removed and destroyOnEnemy is off, so it
        /// does not stop on contact with enemies. It deals repeated overlap damage through a child
        /// hitbox, and its blast uses a fixed timer. GreatFireballWorldHit and a configured
        /// GroundFireSource are added, and the field is set only at the end, so it stays null on
        /// any early return.
        /// </summary>
        private static void CreateGreatFireballProjectile()
        {
            var ghost = Ghost("SasukeShippudenFireball", "SasukeShippudenGreatFireballGhost", SasukeStaticValues.greatFireballScale, "Wake", "Embers");
            if (ghost) ghost.AddComponent<ScaleIn>();

            var prefab = CloneVanillaProjectile(GameAssetPathsBetter.RoR2_Base_LemurianBruiser.LemurianBigFireball_prefab, "SasukeShippudenGreatFireballProjectile", ghost);
            if (!prefab) return;

            DestroyAll<ProjectileSingleTargetImpact>(prefab);
            DestroyAll<ProjectileDotZone>(prefab);
            DestroyAll<Collider>(prefab);

            prefab.AddComponent<GreatFireballWorldHit>();

            // Used as the explosion timer, and plus 0.5 s as the movement lifetime, which gives
            // 1.90625 s.
            float animLength = 1.40625f;

            ProjectileImpactExplosion explosion = prefab.GetComponent<ProjectileImpactExplosion>();
            if (!explosion) explosion = prefab.AddComponent<ProjectileImpactExplosion>();
            explosion.blastRadius = SasukeStaticValues.greatFireballRadius;
            explosion.blastDamageCoefficient = 1f;
            explosion.blastProcCoefficient = 1f;
            explosion.falloffModel = BlastAttack.FalloffModel.None;
            explosion.destroyOnEnemy = false;
            explosion.destroyOnWorld = true;
            explosion.timerAfterImpact = false;
            explosion.lifetime = animLength;
            explosion.fireChildren = false;
            explosion.childrenProjectilePrefab = null;
            explosion.applyDot = false;
            // Adds an upward knock-up of 800 to the blast on top of its normal force.
            explosion.bonusBlastForce = Vector3.up * 800f;
            explosion.explosionEffect = fireBlastEffect;
            explosion.impactEffect = null;
            explosion.blastImpactEffect = null;

            ProjectileSimple simple = prefab.GetComponent<ProjectileSimple>();
            if (simple)
            {
                simple.desiredForwardSpeed = SasukeStaticValues.greatFireballSpeed;
                simple.lifetime = animLength + 0.5f;
            }

            // The hitbox uses its transform as a box. Dividing by the projectile's scale cancels
            // the parent scale, so the box is innerDiameter wide and innerDiameter plus depth
            // long. Shifting it back by half the depth makes it trail behind the ball. For
            // example, width 4, wake 6 and scale 1 give a local scale of (4, 4, 10) centred at z
            // -3, spanning z -8 to 2.
            GameObject hitbox = new GameObject("GreatFireballHitbox");
            hitbox.transform.SetParent(prefab.transform, false);
            float innerDiameter = SasukeStaticValues.greatFireballWidth;
            float depth = SasukeStaticValues.greatFireballWake;
            Vector3 scale = prefab.transform.localScale;
            hitbox.transform.localScale = new Vector3(innerDiameter / scale.x, innerDiameter / scale.y, (innerDiameter + depth) / scale.z);
            hitbox.transform.localPosition = new Vector3(0f, 0f, -depth * 0.5f / scale.z);
            hitbox.layer = LayerIndex.projectile.intVal;
            HitBox hitBox = hitbox.AddComponent<HitBox>();
            HitBoxGroup group = prefab.AddComponent<HitBoxGroup>();
            group.groupName = "GreatFireball";
            group.hitBoxes = new[] { hitBox };

            // Overlap damage is 0.375 of the projectile's damage, fired 30 times a second with
            // reset interval -1. It is capped at 100 targets, spawns hitSparkEffect on hit and
            // pushes targets with force 600.
            ProjectileOverlapAttack overlap = prefab.AddComponent<ProjectileOverlapAttack>();
            overlap.damageCoefficient = 0.375f;
            overlap.overlapProcCoefficient = 1f;
            overlap.maximumOverlapTargets = 100;
            overlap.resetInterval = -1f;
            overlap.fireFrequency = 30f;
            overlap.impactEffect = hitSparkEffect;
            overlap.forceVector = Vector3.zero;
            overlap.pushAwayForce = 600f;

            ProjectileDamage damage = prefab.GetComponent<ProjectileDamage>();
            if (damage) damage.damageType = SasukeDamage.Burning(DamageTypeCombo.GenericSecondary);
            SasukeDamage.Mark(prefab, SasukeDamage.fire);

            // Unlike the small fireball, this one sets its own ground fire values: damage
            // coefficient 8, a radius from the static values and a reach of 5.25.
            GroundFireSource ground = prefab.AddComponent<GroundFireSource>();
            ground.damageCoefficient = 8f;
            ground.radius = SasukeStaticValues.greatFireballGroundRadius;
            ground.reach = 5.25f;

            Content.AddProjectilePrefab(prefab);
            greatFireballProjectile = prefab;
        }

        /// <summary>
        /// Loads a base-game prefab by Addressables key and clones it with default network
        /// registration. When both the controller and the ghost exist, it puts the custom ghost on
        /// the controller. The ghost address field is looked up by either of two names through
        /// reflection and set to an empty reference. If neither field exists, that step is skipped.
        /// </summary>
        private static GameObject CloneVanillaProjectile(string address, string name, GameObject ghost)
        {
            GameObject original = LoadVanillaAsset<GameObject>(address);
            if (!original) return null;

            GameObject prefab = PrefabAPI.InstantiateClone(original, name);
            ProjectileController controller = prefab.GetComponent<ProjectileController>();
            if (controller && ghost)
            {
                controller.ghostPrefab = ghost;
                FieldInfo field = typeof(ProjectileController).GetField("ghostPrefabAddress")
                    ?? typeof(ProjectileController).GetField("ghostPrefabReference");
                if (field != null) field.SetValue(controller, new AssetReferenceT<GameObject>(string.Empty));
            }
            return prefab;
        }

        /// <summary>
        /// Removes every T on the object and its children, inactive ones included, right away and
        /// not at the end of the frame. Because of that, GetComponent calls later in the same setup
        /// no longer find them.
        /// </summary>
        private static void DestroyAll<T>(GameObject prefab) where T : Component
        {
            foreach (T component in prefab.GetComponentsInChildren<T>(true))
                UnityEngine.Object.DestroyImmediate(component, true);
        }

        /// <summary>
        /// Blocks until the Addressables load finishes, then logs the key and type and returns null
        /// when nothing was loaded.
        /// </summary>
        public static T LoadVanillaAsset<T>(string guid) where T : UnityEngine.Object
        {
            T asset = Addressables.LoadAssetAsync<T>(guid).WaitForCompletion();
            if (!asset) Log.Error("Could not load vanilla asset " + guid + " as " + typeof(T).Name);
            return asset;
        }
    }
}
