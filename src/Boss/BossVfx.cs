/*
 * builds boss attack visuals that the server describes in EffectData and that each client then
 * draws for itself. Init must run first: it loads the chakra shader, builds the sphere and
 * shuriken meshes, and registers one effect prefab per visual; the spawn helpers do nothing while
 * their prefab is null or off the server. When a client receives a spawned effect, its component
 * reads effectData in Start, grounds itself with a downward raycast and builds meshes and
 * materials from the helpers below. It then animates in Update until it destroys itself.
 * EffectData fields are reused for other meanings, such as Warn packing width and lockBefore into
 * start.x and start.y.
 */
using System;
using System.Collections.Generic;
using HG;
using R2API;
using RoR2;
using RoR2.Orbs;
using SasukeShippudenMod.Modules;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    //everything a telegraph needs: a plane mesh to ride the ground, a chakra material to draw it (and flash it as it closes), and a ray down to find the ground
    public static class BossVfx
    {
        /// <summary>
        /// the prefab fields are assigned only in Init and stay null until it runs, so the spawn
        /// helpers that test them silently do nothing before then.
        /// </summary>
        public static GameObject telegraph;
        public static GameObject fireFlight;
        public static GameObject shurikenFlight;
        public static GameObject spearFlight;
        public static GameObject patch;
        public static GameObject snake;

        /// <summary>
        /// taken from a bundle material. While it is null, Chakra returns null, and Telegraph,
        /// ShurikenFlight and Patch destroy themselves in Start.
        /// </summary>
        internal static Shader chakraShader;
        //meshes
        static Mesh sphereMesh;
        /// <summary>
        /// built once in Init and shared by every shuriken effect, so it is not destroyed by any
        /// effect here.
        /// </summary>
        static Mesh shurikenMesh;
        /// <summary>
        /// read-only access to the sphere mesh built in Init.
        /// </summary>
        internal static Mesh Sphere => sphereMesh;
        //his fireball: a bundle asset (SasukeShippudenFireball) a modder can repaint; without one it is built from spheres and the chakra shader
        static GameObject fireballPrefab;

        /// <summary>
        /// everything the effect components read later at spawn time (the shader, both meshes and
        /// the optional fireball prefab) is set here before any effect can be spawned.
        /// </summary>
        public static void Init(AssetBundle bundle)
        {
            var mat = bundle.LoadAsset<Material>("matSasukeBossChakra");
            // Unity's null test treats a missing asset as false, so the shader stays null.
            chakraShader = mat ? mat.shader : null;
            if (!chakraShader) Log.Error("the rival: no chakra shader in the bundle (matSasukeBossChakra): his warnings won't show");
            sphereMesh = BuiltInSphere();
            shurikenMesh = ShurikenMesh();
            fireballPrefab = bundle.LoadAsset<GameObject>("SasukeShippudenFireball");
            // the lifetimes are DestroyOnTimer backstops; Telegraph ends itself at its time plus
            // 0.3 s, so a warning longer than 13.7 s is cut short by this 14 s timer.
            telegraph = Effect<Telegraph>("SasukeBossTelegraph", 14f);
            fireFlight = Effect<FireFlight>("SasukeBossFire", 6f);
            shurikenFlight = Effect<ShurikenFlight>("SasukeBossShuriken", 4f);
            spearFlight = Effect<SpearFlight>("SasukeBossSpear", 3f);
            patch = Effect<Patch>("SasukeBossPatch", 14f);
            // the timer outlives the snake's own Duration by one second.
            snake = Effect<BossSnake>("SasukeBossSnake", BossSnake.Duration + 1f);
        }

        //a destroy on timer, an identity, the effect components, the component that sets it up, registered with the effect catalog so a client gets it from the server
        static GameObject Effect<T>(string name, float lifetime) where T : MonoBehaviour
        {
            // a scratch object is cloned into a prefab through PrefabAPI and then destroyed; the
            // clone receives the components below.
            var source = new GameObject(name);
            var effect = PrefabAPI.InstantiateClone(source, name, false);
            Object.Destroy(source);
            effect.AddComponent<DestroyOnTimer>().duration = lifetime;
            effect.AddComponent<NetworkIdentity>();
            var attributes = effect.AddComponent<VFXAttributes>();
            // pooling is off, so each spawn is a new instance whose component runs Start once,
            // reads its own effectData and starts with age at zero.
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            attributes.DoNotPool = true;
            var component = effect.AddComponent<EffectComponent>();
            // EffectData.scale carries radius or size here, so EffectComponent must not apply it
            // to the transform, and the effect positions itself.
            component.applyScale = false;
            component.parentToReferencedTransform = false;
            component.positionAtReferencedTransform = false;
            effect.AddComponent<T>();
            // registers the prefab in the effect catalog so EffectManager can spawn it by
            // reference.
            SasukeShippudenMod.Modules.Content.CreateAndAddEffectDef(effect);
            return effect;
        }

        /// <summary>
        /// the value travels as genericUInt; Telegraph casts it back, and a value outside these
        /// four draws as a circle.
        /// </summary>
        public enum Shape : uint { Circle, Ring, Strip, Sector }

        //paint a danger patch on the ground: circle, ring, strip, or wedge. it can follow a body until `lockBefore` seconds before it closes
        public static void Warn(Shape shape, Vector3 at, Vector3 facing, float size, float time, Color color, float width = 0f, GameObject follow = null, float lockBefore = 0f)
        {
            if (!telegraph || !NetworkServer.active) return;
            facing.y = 0f;
            // facing is flattened to the ground plane first; a near-zero facing would make
            // LookRotation fail, so it falls back to identity, which points strips and sectors
            // along world +Z.
            var rotation = facing.sqrMagnitude > 0.001f ? Quaternion.LookRotation(facing.normalized) : Quaternion.identity;
            // the final true sends the effect to clients as well.
            EffectManager.SpawnEffect(telegraph, new EffectData
            {
                origin = at,
                rotation = rotation,
                scale = size,
                genericFloat = time,
                genericUInt = (uint)shape,
                start = new Vector3(width, lockBefore, 0f),
                color = color,
                rootObject = follow
            }, true);
        }

        //a strike for nobody to dodge: a telegraph that only flashes
        public static void Flash(Shape shape, Vector3 at, float size, Color color, float width = 0f) => Warn(shape, at, Vector3.forward, size, 0.04f, color, width, null, 0f);

        //his fire: a fireball flown over an arc and bursting where it lands; his shurikens flying down; his spear
        public static void Fire(Vector3 from, Vector3 to, float flight, float size, float arc = 0f)
        {
            // arc travels as genericUInt. Negative values clamp to zero and fractions truncate, so
            // 5.7 arrives as 5, and FireFlight raises the midpoint of the path by that height.
            if (fireFlight && NetworkServer.active) EffectManager.SpawnEffect(fireFlight, new EffectData { start = from, origin = to, genericFloat = flight, scale = size, genericUInt = (uint)Mathf.Max(0f, arc) }, true);
        }

        public static void Shuriken(Vector3 from, Vector3 to, float flight)
        {
            // the target goes in origin and the start point in start, the same layout Fire uses.
            if (shurikenFlight && NetworkServer.active) EffectManager.SpawnEffect(shurikenFlight, new EffectData { start = from, origin = to, genericFloat = flight }, true);
        }

        public static void Spear(Vector3 from, Vector3 to, float burst)
        {
            // scale carries the burst value that SpearFlight passes on to LightningSpear.Create.
            if (spearFlight && NetworkServer.active) EffectManager.SpawnEffect(spearFlight, new EffectData { start = from, origin = to, scale = burst }, true);
        }

        public static void GroundPatch(Vector3 at, float radius, float time, bool lightning)
        {
            // radius travels in scale, duration in genericFloat and the fire or lightning choice
            // in genericBool.
            if (patch && NetworkServer.active) EffectManager.SpawnEffect(patch, new EffectData { origin = at, scale = radius, genericFloat = time, genericBool = lightning }, true);
        }

        //the snake: it enters its circle from the given side
        public static void Snake(Vector3 center, float radius, float depth, Vector3 entry)
        {
            // entry is flattened to the ground plane; a near-zero entry falls back to world
            // forward, and depth travels in genericFloat.
            if (!snake || !NetworkServer.active) return;
            entry.y = 0f;
            EffectManager.SpawnEffect(snake, new EffectData { origin = center, scale = radius, genericFloat = depth, rotation = Quaternion.LookRotation(entry.sqrMagnitude > 0.001f ? entry.normalized : Vector3.forward) }, true);
        }

        //a bolt striking down at the point
        public static void Bolt(Vector3 point, Vector3 from, float size = 2f)
        {
            // uses the shared bolt impact effect from SasukeAssets rather than a prefab built
            // here.
            if (SasukeAssets.boltImpactEffect && NetworkServer.active) EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect, new EffectData { origin = point, start = from, scale = size }, true);
        }

        //the one chakra material: color, alpha, glow or blend, noise strength and noise scale
        internal static Material Chakra(Color color, float alpha, bool glow, float noise = 0.25f, float noiseScale = 0.3f)
        {
            // without the shader this returns null, and FromAbove and Shell pass that null on.
            if (!chakraShader) return null;
            //a property the shader doesn't have is a no-op
            var material = new Material(chakraShader);
            material.SetColor("_Color", color);
            material.SetColor("_RimColor", color);
            material.SetFloat("_RimPower", 2f);
            material.SetFloat("_CoreAlpha", alpha);
            material.SetFloat("_RimAlpha", alpha);
            material.SetFloat("_NoiseScale", noiseScale);
            material.SetFloat("_NoiseAmount", noise);
            material.SetFloat("_NoiseSharp", 1.2f);
            material.SetVector("_Flow", new Vector4(0.2f, 0f, 0.6f, 0f));
            material.SetFloat("_VertexColor", 1f);
            // with glow the blend is SrcAlpha and One, which is additive; without it SrcAlpha and
            // OneMinusSrcAlpha, which is ordinary alpha blending.
            material.SetFloat("_SrcBlend", (float)BlendMode.SrcAlpha);
            material.SetFloat("_DstBlend", (float)(glow ? BlendMode.One : BlendMode.OneMinusSrcAlpha));
            // both sides render, depth is not written, and queue 3000 is Unity's transparent
            // queue, so these draw after opaque geometry.
            material.SetFloat("_Cull", (float)CullMode.Off);
            material.SetFloat("_ZWrite", 0f);
            material.renderQueue = 3000;
            return material;
        }

        //one-sided: back faces culled
        internal static Material FromAbove(Material material)
        {
            // a null material is returned unchanged.
            if (material) material.SetFloat("_Cull", (float)CullMode.Back);
            return material;
        }

        //the shell: a facing color and an edge color, with strength on each and the glow flag
        internal static Material Shell(Color facing, Color rim, float facingAlpha, float rimAlpha, bool glow)
        {
            // starts from Chakra with more noise at a larger scale, then overrides Chakra's rim
            // color, rim alpha and rim power, and switches to back-face culling.
            var material = Chakra(facing, facingAlpha, glow, 0.35f, 2f);
            if (!material) return null;
            material.SetColor("_RimColor", rim);
            material.SetFloat("_RimAlpha", rimAlpha);
            material.SetFloat("_RimPower", 2.5f);
            material.SetFloat("_NoiseByNormal", 1f);
            material.SetFloat("_Cull", (float)CullMode.Back);
            return material;
        }

        /// <summary>
        /// a null parent leaves the object at the scene root, which ShurikenFlight relies on. Mesh
        /// and material are assigned as shared references, so the caller keeps ownership of the
        /// material.
        /// </summary>
        internal static GameObject MeshObject(string name, Transform parent, Mesh mesh, Material material)
        {
            var part = new GameObject(name);
            if (parent) part.transform.SetParent(parent, false);
            part.AddComponent<MeshFilter>().sharedMesh = mesh;
            var renderer = part.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = material;
            renderer.shadowCastingMode = ShadowCastingMode.Off;
            renderer.receiveShadows = false;
            return part;
        }

        static Mesh BuiltInSphere()
        {
            // the mesh is the built-in sphere asset, so it outlives the temporary primitive;
            // Unity's primitive sphere is one unit across.
            var primitive = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            var mesh = primitive.GetComponent<MeshFilter>().sharedMesh;
            Object.Destroy(primitive);
            return mesh;
        }

        //four flat blades radiating from a small hub, a top and a bottom face per blade, texture coordinates left empty
        static Mesh ShurikenMesh()
        {
            // each of the four arms gets its own seven vertices (tip, two top and two bottom blade
            // points, hub top and bottom) and six triangles, giving 28 vertices and 72 indices.
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            for (var arm = 0; arm < 4; arm++)
            {
                var rotation = Quaternion.Euler(0f, arm * 90f, 0f);
                var start = vertices.Count;
                vertices.Add(rotation * new Vector3(0f, 0f, 0.55f));
                vertices.Add(rotation * new Vector3(0.14f, 0.02f, 0.12f));
                vertices.Add(rotation * new Vector3(-0.08f, 0.02f, 0.1f));
                vertices.Add(rotation * new Vector3(0.14f, -0.02f, 0.12f));
                vertices.Add(rotation * new Vector3(-0.08f, -0.02f, 0.1f));
                vertices.Add(rotation * new Vector3(0f, 0.025f, 0f));
                vertices.Add(rotation * new Vector3(0f, -0.025f, 0f));
                // the top face of the blade: the tip triangle plus a triangle down to the raised
                // hub point.
                triangles.AddRange(new[] { start + 0, start + 1, start + 2, start + 1, start + 5, start + 2 });
                // the mirrored bottom face, wound the other way so it faces down.
                triangles.AddRange(new[] { start + 0, start + 4, start + 3, start + 3, start + 4, start + 6 });
                // two thin side faces joining the top and bottom edges at the tip.
                triangles.AddRange(new[] { start + 0, start + 3, start + 1, start + 0, start + 2, start + 4 });
            }
            var mesh = new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
            var uv = new Vector2[vertices.Count];
            mesh.uv = uv;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        //a flat fan over an outline: the anchor at its middle, every outline point pulled `rim` toward it so the border is a thin rim of its own color, the vertex colors weigh the shader
        internal static Mesh Flat(List<Vector2> outline, Vector2 inside, float rim, Color fill, Color edge)
        {
            // vertex 0 is the anchor, 1..count are the pulled-in copies of the outline, and
            // count+1..2count are the outline itself. For a circle of size 5 with rim 0.6, the
            // inner ring sits at radius 4.4.
            var count = outline.Count;
            var vertices = new Vector3[1 + count * 2];
            var colors = new Color[vertices.Length];
            var uvs = new Vector2[vertices.Length];
            vertices[0] = new Vector3(inside.x, 0f, inside.y);
            colors[0] = fill;
            for (var i = 0; i < count; i++)
            {
                var point = outline[i];
                var toward = inside - point;
                var distance = toward.magnitude;
                // a point closer to the anchor than `rim` collapses onto it. For a sector of size
                // 1, the apex lies 0.4 from its anchor, inside a 0.6 rim, so it merges with the
                // anchor.
                var pulled = distance > rim ? point + toward / distance * rim : inside;
                vertices[1 + i] = new Vector3(pulled.x, 0f, pulled.y);
                colors[1 + i] = fill;
                vertices[1 + count + i] = new Vector3(point.x, 0f, point.y);
                colors[1 + count + i] = edge;
            }
            // texture coordinates are the local x and z, so the shader's noise keeps its scale
            // instead of stretching; a circle of radius 10 spans 20 units across.
            for (var i = 0; i < vertices.Length; i++) uvs[i] = new Vector2(vertices[i].x, vertices[i].z);
            var triangles = new List<int>();
            for (var i = 0; i < count; i++)
            {
                // wrapping to index 0 closes the shape; for a sector this joins the last arc point
                // back to the apex.
                var next = (i + 1) % count;
                // outlines here turn counterclockwise seen from above (+x toward +z), so this
                // order is clockwise from above, the side FromAbove's back culling keeps. The next
                // two triangles fill the rim quad with the same winding.
                triangles.Add(0); triangles.Add(1 + next); triangles.Add(1 + i);
                triangles.Add(1 + i); triangles.Add(1 + next); triangles.Add(1 + count + next);
                triangles.Add(1 + i); triangles.Add(1 + count + next); triangles.Add(1 + count + i);
            }
            var mesh = new Mesh { vertices = vertices, colors = colors, uv = uvs, triangles = triangles.ToArray() };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        //an annulus: the ring
        internal static Mesh Annulus(float from, float to, int segments, Color inner, Color outer)
        {
            // two vertices per segment, inner at `from` and outer at `to`, and two triangles per
            // segment. A ring of 96 segments has 192 vertices; with `from` at 0 the inner vertices
            // meet at the center and the band becomes a disc.
            var vertices = new Vector3[segments * 2];
            var colors = new Color[vertices.Length];
            var uvs = new Vector2[vertices.Length];
            var triangles = new int[segments * 6];
            for (var i = 0; i < segments; i++)
            {
                var angle = i * Mathf.PI * 2f / segments;
                var direction = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                vertices[i * 2] = direction * from;
                vertices[i * 2 + 1] = direction * to;
                colors[i * 2] = inner;
                colors[i * 2 + 1] = outer;
                uvs[i * 2] = new Vector2(vertices[i * 2].x, vertices[i * 2].z);
                uvs[i * 2 + 1] = new Vector2(vertices[i * 2 + 1].x, vertices[i * 2 + 1].z);
                var next = (i + 1) % segments;
                // same clockwise-from-above winding as Flat, so a ring survives FromAbove's
                // culling.
                triangles[i * 6] = i * 2; triangles[i * 6 + 1] = next * 2; triangles[i * 6 + 2] = i * 2 + 1;
                triangles[i * 6 + 3] = i * 2 + 1; triangles[i * 6 + 4] = next * 2; triangles[i * 6 + 5] = next * 2 + 1;
            }
            var mesh = new Mesh { vertices = vertices, colors = colors, uv = uvs, triangles = triangles };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        //a circle at `radius` from the anchor
        internal static List<Vector2> CircleOutline(float radius, int segments)
        {
            // starts at +x and turns counterclockwise; the last point does not repeat the first
            // because Flat wraps the outline itself.
            var points = new List<Vector2>(segments);
            for (var i = 0; i < segments; i++)
            {
                var angle = i * Mathf.PI * 2f / segments;
                points.Add(new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius);
            }
            return points;
        }

        //a wedge forward of the anchor
        internal static List<Vector2> SectorOutline(float radius, float halfAngle, int segments)
        {
            // the apex comes first, then segments + 1 arc points. halfAngle is in degrees and
            // angle 0 points along local +Z; with 45 and 48 segments that makes 50 points, the
            // first at (0.707r, 0.707r).
            var points = new List<Vector2> { Vector2.zero };
            for (var i = 0; i <= segments; i++)
            {
                var angle = Mathf.Deg2Rad * Mathf.Lerp(-halfAngle, halfAngle, (float)i / segments);
                points.Add(new Vector2(-Mathf.Sin(angle), Mathf.Cos(angle)) * radius);
            }
            return points;
        }

        //a strip ahead of the anchor `length` long, `width` across
        internal static List<Vector2> StripOutline(float length, float width)
        {
            // centered across x and running from the anchor along +z, which is the direction
            // Warn's rotation faces.
            var half = width * 0.5f;
            return new List<Vector2> { new Vector2(-half, 0f), new Vector2(half, 0f), new Vector2(half, length), new Vector2(-half, length) };
        }

        //raycast straight down until there is ground, so a warning speaks on the floor and not on the head
        internal static Vector3 Ground(Vector3 at, float above = 3f, float below = 25f)
        {
            // the ray starts `above` over the point and travels above + below in total against the
            // world layer, ignoring triggers. With the defaults, a point at y 10 is tested from 13
            // down to -15; a miss returns the point unchanged.
            if (Physics.Raycast(at + Vector3.up * above, Vector3.down, out var hit, above + below, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                return hit.point;
            return at;
        }

        //the built fireball: a core, a spinning shell, a trail and a little light; it owns its materials
        public static GameObject FireBall(float radius)
        {
            var root = new GameObject("SasukeBossFireBall");
            // two glowing shells; the colors are multiplied past 1 for an overbright look under
            // additive blending.
            var core = Shell(new Color(1f, 0.85f, 0.4f) * 2f, new Color(1f, 0.45f, 0.1f) * 2f, 0.9f, 1f, true);
            var shell = Shell(new Color(1f, 0.3f, 0.05f) * 1.6f, new Color(1f, 0.15f, 0.02f) * 2f, 0.3f, 0.9f, true);
            // on the one-unit sphere this gives a core 1.3 radius across inside a shell 2 radius
            // across, so the shell's own radius equals `radius`.
            MeshObject("Core", root.transform, sphereMesh, core).transform.localScale = Vector3.one * radius * 1.3f;
            var envelope = MeshObject("Shell", root.transform, sphereMesh, shell);
            envelope.transform.localScale = Vector3.one * radius * 2f;
            envelope.AddComponent<Spin>().speed = new Vector3(60f, 140f, 35f);
            var trail = root.AddComponent<TrailRenderer>();
            // the trail shares the shell material, so OwnedMaterials destroying the shell also
            // removes the trail's material.
            trail.sharedMaterial = shell;
            trail.time = 0.3f;
            trail.widthMultiplier = radius * 1.6f;
            trail.widthCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
            trail.shadowCastingMode = ShadowCastingMode.Off;
            var light = new GameObject("Light").AddComponent<Light>();
            light.transform.SetParent(root.transform, false);
            light.color = new Color(1f, 0.55f, 0.2f);
            // the light reaches ten times the ball radius.
            light.range = radius * 10f;
            light.intensity = 3f;
            // hands both materials to OwnedMaterials so they are destroyed together with the root.
            root.AddComponent<OwnedMaterials>().materials = new[] { core, shell };
            return root;
        }

        /// <summary>
        /// shared palette; Patch's lightning uses blue.
        /// </summary>
        public static readonly Color red = new Color(1f, 0.12f, 0.03f);
        public static readonly Color blue = new Color(0.3f, 0.62f, 1f);
        public static readonly Color white = new Color(0.9f, 0.92f, 1f);
        public static readonly Color violet = new Color(0.55f, 0.3f, 1f);

        //a telegraph: an outline and a fill that grows over the wind up, then a flash as it closes; it can ride a body until `lockBefore` seconds are left
        public class Telegraph : MonoBehaviour
        {
            /// <summary>
            /// lift keeps the drawing just above the raycast hit; flash is the seconds of closing
            /// fade after the wind up ends.
            /// </summary>
            const float lift = 0.12f, flash = 0.3f;
            Shape shape;
            float time, size, width, lockBefore, age;
            Transform outline, fill;
            Material outlineMaterial, fillMaterial;
            CharacterBody follow;
            Color color;

            void Start()
            {
                // without effect data or the shader there is nothing to draw, so the instance
                // removes itself.
                var data = GetComponent<EffectComponent>().effectData;
                if (data == null || !chakraShader) { Destroy(gameObject); return; }
                shape = (Shape)data.genericUInt;
                // a 0.02 s floor keeps the divisions by time in Update finite.
                time = Mathf.Max(0.02f, data.genericFloat);
                size = data.scale;
                // unpacks the two values Warn packed into start.
                width = data.start.x;
                lockBefore = data.start.y;
                color = data.color;
                // following needs a CharacterBody on the root object; any other object is ignored.
                follow = data.rootObject ? data.rootObject.GetComponent<CharacterBody>() : null;
                transform.position = Ground(data.origin) + Vector3.up * lift;
                transform.rotation = data.rotation;

                // both meshes share one brightened color; the fill gets less noise (0.1 against
                // 0.25).
                var ring = color * 1.1f;
                outlineMaterial = FromAbove(Chakra(ring, 1f, false, 0.25f, 0.3f));
                fillMaterial = FromAbove(Chakra(ring, 1f, false, 0.1f, 0.3f));

                // vertex alpha weighs the material: the outline goes from 0.1 at the anchor to
                // 0.95 at the edge, and the fill from 0.2 to 0.45.
                Color here = new Color(1f, 1f, 1f, 0.1f), there = new Color(1f, 1f, 1f, 0.95f), pale = new Color(1f, 1f, 1f, 0.2f), edge = new Color(1f, 1f, 1f, 0.45f);
                Mesh outlineMesh, fillMesh;
                switch (shape)
                {
                    case Shape.Ring:
                        // outline and fill use the same band and differ only in alpha; the max
                        // keeps the inner radius at zero or more when width exceeds size.
                        outlineMesh = Annulus(Mathf.Max(0f, size - width), size, 96, there, there);
                        fillMesh = Annulus(Mathf.Max(0f, size - width), size, 96, pale, pale);
                        break;
                    case Shape.Strip:
                        // the anchor sits halfway along the strip, so the fan spreads from its
                        // middle.
                        outlineMesh = Flat(StripOutline(size, width), new Vector2(0f, size * 0.5f), 0.45f, here, there);
                        fillMesh = Flat(StripOutline(size, width), new Vector2(0f, size * 0.5f), 0.3f, pale, edge);
                        break;
                    case Shape.Sector:
                        // here width is the half-angle in degrees, and the anchor sits 0.4 of the
                        // radius forward of the apex.
                        outlineMesh = Flat(SectorOutline(size, width, 48), new Vector2(0f, size * 0.4f), 0.6f, here, there);
                        fillMesh = Flat(SectorOutline(size, width, 48), new Vector2(0f, size * 0.4f), 0.4f, pale, edge);
                        break;
                    default:
                        // the rim grows with size up to a cap, for example 0.36 at size 3 and 0.6
                        // from size 5 upward.
                        outlineMesh = Flat(CircleOutline(size, 72), Vector2.zero, Mathf.Min(0.6f, size * 0.12f), here, there);
                        fillMesh = Flat(CircleOutline(size, 72), Vector2.zero, Mathf.Min(0.4f, size * 0.08f), pale, edge);
                        break;
                }
                outline = MeshObject("Outline", transform, outlineMesh, outlineMaterial).transform;
                fill = MeshObject("Fill", transform, fillMesh, fillMaterial).transform;
                // the fill sits 0.02 above the outline.
                fill.localPosition = Vector3.up * 0.02f;
                // starts the fill collapsed so the first frame does not show it full size.
                Grow(0f);
            }

            //the fill's growth over the wind up: circles and sectors scale from their anchor, strips grow along their length, rings stay as they are
            void Grow(float share)
            {
                if (!fill) return;
                share = Mathf.Clamp01(share);
                switch (shape)
                {
                    // the strip begins at local z 0, so scaling z alone grows it from the anchor
                    // out to its far end; the 0.001 floor avoids a zero scale.
                    case Shape.Strip: fill.localScale = new Vector3(1f, 1f, Mathf.Max(0.001f, share)); break;
                    case Shape.Ring: break; //the ring fades in instead
                    // circles and sectors scale about the transform origin, so a sector grows
                    // outward from its apex.
                    default: fill.localScale = new Vector3(Mathf.Max(0.001f, share), 1f, Mathf.Max(0.001f, share)); break;
                }
            }

            void Update()
            {
                if (!outline) return;
                age += Time.deltaTime;
                // follows only while more than lockBefore seconds remain. With time 2 and
                // lockBefore 0.5 it tracks the feet for 1.5 s and then holds still; only position
                // changes, never rotation, and a destroyed body ends the following.
                if (follow && age < time - lockBefore) transform.position = Ground(follow.footPosition, 2f, 40f) + Vector3.up * lift;
                Grow(age / time);
                // a pulse of 1 ± 0.25 whose rate rises from 8 to 30 over the wind up; Mathf.Lerp
                // clamps, so the rate holds at 30 after closing.
                float wave = 1f + 0.25f * Mathf.Sin(age * Mathf.Lerp(8f, 30f, age / time));
                // after closing, alpha falls from 2 to 0 across the flash, so clamped intensities
                // stay at full for part of it. The fill stays at full for the first 0.15 s.
                float alpha = age < time ? wave : Mathf.Max(0f, 1f - (age - time) / flash) * 2f;
                // before closing the outline pulses between about 0.64 and 1.
                outlineMaterial.SetFloat("_Intensity", Mathf.Clamp01(0.85f * alpha));
                // a ring's fill fades in from 0.2 to 0.9 instead of growing; other shapes hold 0.9
                // until closing and then follow the flash.
                float fillAlpha = shape == Shape.Ring && age < time ? Mathf.Lerp(0.2f, 0.9f, age / time) : age < time ? 0.9f : alpha;
                fillMaterial.SetFloat("_Intensity", Mathf.Clamp01(fillAlpha));
                // ends itself at time plus flash, ahead of the prefab's timer in most cases.
                if (age >= time + flash) Destroy(gameObject);
            }

            void OnDestroy()
            {
                // these two materials were created in Start for this instance, so they are
                // destroyed with it.
                if (outlineMaterial) Destroy(outlineMaterial);
                if (fillMaterial) Destroy(fillMaterial);
            }
        }

        //his fire: a fireball flies the arc and bursts where it lands
        public class FireFlight : MonoBehaviour
        {
            Vector3 from, to;
            float flight, size, arc, age;
            GameObject ball;

            void Start()
            {
                var data = GetComponent<EffectComponent>().effectData;
                if (data == null) { Destroy(gameObject); return; }
                from = data.start;
                to = data.origin;
                // floors keep the flight time at least 0.1 s and the ball at least 0.3 in size.
                flight = Mathf.Max(0.1f, data.genericFloat);
                size = Mathf.Max(0.3f, data.scale);
                // the height in world units of the parabola's peak above the straight path.
                arc = data.genericUInt;
                //the ball the bundle carries when it has one, else one built at the given size
                if (fireballPrefab)
                {
                    ball = Instantiate(fireballPrefab);
                    ball.transform.localScale = Vector3.one * size;
                }
                else ball = FireBall(size);
                // the ball is a separate root object, not a child of the effect, so the effect
                // must destroy it explicitly.
                ball.transform.position = from;
                var direction = to - from;
                // faces along the straight line from start to target once; the arc does not turn
                // it.
                if (direction.sqrMagnitude > 0.01f) ball.transform.rotation = Quaternion.LookRotation(direction);
            }

            void Update()
            {
                if (!ball) return;
                age += Time.deltaTime;
                float tParam = Mathf.Clamp01(age / flight);
                var p = Vector3.Lerp(from, to, tParam);
                // 4t(1 - t) is 0 at both ends and 1 at the midpoint. With arc 6 at t 0.25 the ball
                // is 6 × 4 × 0.25 × 0.75 = 4.5 above the line.
                p.y += arc * 4f * tParam * (1f - tParam);
                ball.transform.position = p;
                if (tParam >= 1f)
                {
                    //the landing: the fire burst, the sound, then gone
                    if (SasukeAssets.fireBlastEffect) EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = to, scale = size * 2f }, false);
                    // the sound plays on the ball before it is destroyed.
                    Util.PlaySound(SasukeSounds.fireBlast, ball);
                    Destroy(ball);
                    Destroy(gameObject);
                }
            }

            void OnDestroy()
            {
                if (ball) Destroy(ball); //an effect cut short takes the ball with it instead of leaving it suspended
            }
        }

        //his shuriken: a glowing spinning star with a trail flies down to its target
        public class ShurikenFlight : MonoBehaviour
        {
            /// <summary>
            /// scales the shuriken mesh, so the blade tips end about 1 unit from the center.
            /// </summary>
            const float size = 1.8f;
            Vector3 from, to;
            float flight, age;
            GameObject star;
            Material material;

            void Start()
            {
                var data = GetComponent<EffectComponent>().effectData;
                if (data == null || !chakraShader) { Destroy(gameObject); return; }
                from = data.start;
                to = data.origin;
                flight = Mathf.Max(0.1f, data.genericFloat);
                //the chakra shader, additive and overbright
                material = Chakra(new Color(1f, 0.6f, 0.2f) * 1.8f, 1f, true, 0.15f, 1f);
                // created at the scene root rather than under the effect, which is why OnDestroy
                // removes it separately.
                star = MeshObject("Shuriken", null, shurikenMesh, material);
                star.transform.localScale = Vector3.one * size;
                star.transform.position = from;
                // the trail lives on the star and is destroyed with it.
                var trail = star.AddComponent<TrailRenderer>();
                trail.sharedMaterial = material;
                trail.time = 0.2f;
                trail.widthMultiplier = 0.5f;
                trail.widthCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
                Util.PlaySound("Play_bandit2_m2_slash", star);
            }

            void Update()
            {
                if (!star) return;
                age += Time.deltaTime;
                // a straight line with no arc, spinning 1440 degrees per second (four turns) about
                // the local y axis.
                float tParam = Mathf.Clamp01(age / flight);
                star.transform.position = Vector3.Lerp(from, to, tParam);
                star.transform.Rotate(0f, 1440f * Time.deltaTime, 0f, Space.Self);
                if (tParam >= 1f)
                {
                    Destroy(star);
                    Destroy(gameObject, 0.2f);
                    // disabling the component stops Update from running again during the 0.2 s
                    // before the effect is destroyed.
                    enabled = false;
                }
            }

            void OnDestroy()
            {
                if (star) Destroy(star);
                // the material was created in Start for this star, so it goes with the effect.
                if (material) Destroy(material);
            }
        }

        //his spear: a Lightning Spear from the start point into the target
        public class SpearFlight : MonoBehaviour
        {
            void Start()
            {
                var data = GetComponent<EffectComponent>().effectData;
                // passes the start, the target and the burst value from scale, with a null first
                // argument and a fixed 30; with no data it only waits to be destroyed.
                if (data != null) SkillStates.LightningSpear.Create(null, data.start, data.origin, 30, data.scale);
                Destroy(gameObject, 1f);
            }
        }

        //a patch on the ground, burning or crackling with lightning, fading in and out over its time
        public class Patch : MonoBehaviour
        {
            float time, age;
            bool lightning;
            Material material;
            /// <summary>
            /// stays 1 for fire; only lightning patches lower it.
            /// </summary>
            float dim = 1f;

            void Start()
            {
                var data = GetComponent<EffectComponent>().effectData;
                if (data == null || !chakraShader) { Destroy(gameObject); return; }
                time = data.genericFloat;
                lightning = data.genericBool;
                var radius = data.scale;
                //wide lightning patches crackle dimmer
                if (lightning) dim = Mathf.Clamp(12f / Mathf.Max(1f, radius), 0.3f, 1f);
                transform.position = Ground(data.origin) + Vector3.up * 0.1f;
                material = FromAbove(lightning ? Chakra(blue * 1.4f, 1f, true, 0.7f, 0.8f) : Chakra(new Color(1f, 0.32f, 0.06f) * 1.3f, 1f, false, 0.6f, 0.5f));
                // the rim is half the radius: solid 0.7 alpha inside half the radius, fading to 0
                // at the edge. At radius 4 it is solid to 2 and fades from 2 to 4.
                MeshObject("Patch", transform, Flat(CircleOutline(radius, 48), Vector2.zero, radius * 0.5f, new Color(1f, 1f, 1f, 0.7f), new Color(1f, 1f, 1f, 0f)), material);
            }

            void Update()
            {
                if (!material) return;
                age += Time.deltaTime;
                // fades in over the first 0.3 s and out over the last second. With time 5,
                // intensity is 0.5 at 0.15 s and again at 4.5 s; with time under 1.3 the two ramps
                // overlap and never reach 1.
                float intensity = Mathf.Clamp01(age / 0.3f) * Mathf.Clamp01((time - age) / 1f);
                // Perlin noise sampled along age gives a flicker between about 0.55 and 1, then
                // dim scales it down.
                if (lightning) intensity *= (0.55f + 0.45f * Mathf.PerlinNoise(age * 14f, 0.3f)) * dim;
                material.SetFloat("_Intensity", intensity);
                // a time of zero or less ends the patch on its first update.
                if (age >= time) Destroy(gameObject);
            }

            void OnDestroy()
            {
                if (material) Destroy(material);
            }
        }

        //destroys the materials an effect built for itself
        public class OwnedMaterials : MonoBehaviour
        {
            /// <summary>
            /// set by FireBall to the core and shell materials.
            /// </summary>
            public Material[] materials;

            void OnDestroy()
            {
                // a component added without an array has nothing to destroy.
                if (materials == null) return;
                foreach (var material in materials)
                {
                    if (material) Destroy(material);
                }
            }
        }

        /// <summary>
        /// spins its object in local space at `speed` degrees per second around each axis; the
        /// fireball shell uses it.
        /// </summary>
        public class Spin : MonoBehaviour
        {
            public Vector3 speed;

            void Update()
            {
                // multiplying by frame time makes the rate per second rather than per frame.
                transform.Rotate(speed * Time.deltaTime, Space.Self);
            }
        }
    }
}
