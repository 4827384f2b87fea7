/*
 * Registers two items, builds their pickup models from meshes assembled in code, and runs the
 * wings item's glide, flight and dive. SasukeItems.Init creates both item definitions and runs
 * each item's own Init. It hooks inventory changes so that every body gets a behavior sized to its
 * item count, then fills a two-entry drop table. The helpers Pickup, Part, Flat and Shape turn
 * vertex lists into prefabs with materials, and SealWingsItem builds its wings through them. Each
 * wings behavior steers the motor on its authority side. It reports to the server and to every
 * client's animation through short timed buffs, and the server reads those buffs to fire the
 * landing blast.
 */
using System;
using System.Collections.Generic;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Items
{
    /// <summary>
    /// Static registry for the two item definitions and the shared mesh, material and pickup
    /// builders that the item classes call.
    /// </summary>
    public static class SasukeItems
    {
        /// <summary>
        /// Prefix for every language token. CreateItem appends the item key and a suffix, so
        /// "SHARINGAN" gives QUANENIA_SASUKESHIPPUDEN_ITEM_SHARINGAN_NAME. AddTokens must build
        /// exactly the same strings, or the item shows raw tokens.
        /// </summary>
        public const string TOKEN = "QUANENIA_SASUKESHIPPUDEN_ITEM_";

        /// <summary>
        /// Null until Init runs, which is why OnGetStatCoefficients checks the wings def before
        /// counting it.
        /// </summary>
        public static ItemDef sharingan;
        public static ItemDef wings;

        /// <summary>
        /// Its entries reference both defs, so it can only be filled after CreateItem has returned
        /// for each.
        /// </summary>
        public static ExplicitPickupDropTable dropTable;

        /// <summary>
        /// The arguments of each CreateItem call are evaluated before the matching item Init, so
        /// each PickupModel runs first. SealWingsItem.PickupModel therefore has to build the meshes
        /// itself rather than rely on its Init.
        /// </summary>
        public static void Init(AssetBundle bundle)
        {
            AddTokens();
            sharingan = CreateItem("SasukeShippudenSharingan", "SHARINGAN", bundle.LoadAsset<Sprite>("texSasukeShippudenSharinganIcon"), SharinganItem.PickupModel());
            wings = CreateItem("SasukeShippudenSealWings", "WINGS", bundle.LoadAsset<Sprite>("texSasukeShippudenSealWingsIcon"), SealWingsItem.PickupModel());
            SharinganItem.Init(bundle);
            SealWingsItem.Init();
            // From here on every inventory change on any body re-sizes both behaviors.
            CharacterBody.onBodyInventoryChangedGlobal += OnInventoryChanged;
            // The rival's drop: either item, equally likely.
            dropTable = ScriptableObject.CreateInstance<ExplicitPickupDropTable>();
            dropTable.pickupEntries = new[]
            {
                new ExplicitPickupDropTable.PickupDefEntry { pickupDef = sharingan, pickupWeight = 1f },
                new ExplicitPickupDropTable.PickupDefEntry { pickupDef = wings, pickupWeight = 1f }
            };
        }

        private static void OnInventoryChanged(CharacterBody body)
        {
            // A body without an inventory gets no behavior change at all.
            if (!body || !body.inventory) { return; }
            // RoR2's AddItemBehavior adds the component when the count is positive, keeps its
            // stack equal to the count and removes it at zero, so losing the last copy destroys
            // the behavior (and with it the wing holder, through OnDestroy).
            body.AddItemBehavior<SharinganItem.Behavior>(body.inventory.GetItemCountEffective(sharingan));
            body.AddItemBehavior<SealWingsItem.Behavior>(body.inventory.GetItemCountEffective(wings));
        }

        private static ItemDef CreateItem(string name, string token, Sprite icon, GameObject model, params ItemTag[] tags)
        {
            // Each def is a fresh runtime instance; the four tokens below are derived from the one
            // key, e.g. "WINGS" gives ..._WINGS_NAME, _PICKUP, _DESC and _LORE.
            ItemDef item = ScriptableObject.CreateInstance<ItemDef>();
            item.name = name;
            item.nameToken = TOKEN + token + "_NAME";
            item.pickupToken = TOKEN + token + "_PICKUP";
            item.descriptionToken = TOKEN + token + "_DESC";
            item.loreToken = TOKEN + token + "_LORE";
            KizunaMod.Ichiraku.KizunaTier.Assign(item);
            item.pickupIconSprite = icon;
            item.pickupModelPrefab = model;
            item.canRemove = true;
            item.hidden = false;
            // Both calls here pass no tags, so params yields an empty array, not null.
            item.tags = tags;
            item.requiredExpansion = KizunaMod.KizunaExpansion.def;
            // A missing icon only logs; the def is still registered with a null sprite.
            if (!icon)
            {
                Log.Warning($"item {name}: no icon in the bundle");
            }
            Modules.Content.AddItemDef(item);
            return item;
        }

        // The pickup is built inside an inactive holder, so none of it runs before it is
        // cloned into a prefab; the holder is destroyed afterwards.
        internal static GameObject Pickup(string name, float size, Action<Transform> build)
        {
            GameObject holder = new GameObject($"{name}Holder");
            holder.SetActive(false);

            GameObject sandbox = new GameObject(name);
            sandbox.transform.SetParent(holder.transform, false);
            GameObject model = new GameObject("Model");
            model.transform.SetParent(sandbox.transform, false);
            // The callback builds at unit size under Model, and the scale is applied only
            // afterwards, so one size argument scales every part together.
            build(model.transform);
            model.transform.localScale = Vector3.one * size;

            GameObject focus = new GameObject("FocusPoint");
            focus.transform.SetParent(sandbox.transform, false);
            GameObject camera = new GameObject("CameraPosition");
            camera.transform.SetParent(sandbox.transform, false);
            // For size 0.55 the camera sits at (0, 0.1925, -1.21), slightly above and in front of
            // the origin-centred model.
            camera.transform.localPosition = new Vector3(0f, size * 0.35f, -size * 2.2f);
            ModelPanelParameters parameters = sandbox.AddComponent<ModelPanelParameters>();
            parameters.focusPointTransform = focus.transform;
            parameters.cameraPositionTransform = camera.transform;
            parameters.modelRotation = Quaternion.identity;
            // Zoom limits scale with size too: 0.66 to 2.2 for the wings pickup.
            parameters.minDistance = size * 1.2f;
            parameters.maxDistance = size * 4f;

            // The clone is taken from the sandbox, not the holder, so it carries no inactive
            // parent; passing false keeps R2API from registering it for networking.
            GameObject prefab = R2API.PrefabAPI.InstantiateClone(sandbox, name, false);
            // The holder and the original sandbox beneath it are thrown away; only the clone is
            // returned.
            UnityEngine.Object.Destroy(holder);
            return prefab;
        }

        internal static GameObject Part(Transform parent, string name, Mesh mesh, params Material[] materials)
        {
            GameObject part = new GameObject(name);
            part.transform.SetParent(parent, false);
            // The mesh is shared, not copied, so every part built from one mesh references the
            // same geometry.
            part.AddComponent<MeshFilter>().sharedMesh = mesh;
            MeshRenderer renderer = part.AddComponent<MeshRenderer>();
            // Materials map to submeshes by position: the first covers submesh 0 and the second
            // covers submesh 1.
            renderer.sharedMaterials = materials;
            // Shadows stay off for every part built here.
            renderer.shadowCastingMode = ShadowCastingMode.Off;
            return part;
        }

        // Every material starts from the same base material and is then tinted.
        internal static Material Flat(string name, Color color, float glow)
        {
            // A new material copied from the base, so tinting never changes the shared base
            // material.
            Material material = new Material(Modules.Materials.standardMaterial);
            material.name = name;
            material.SetColor("_Color", color);
            // A glow of zero or less leaves emission as it came from the base.
            if (glow > 0f)
            {
                Modules.Materials.SetEmission(material, glow, color);
            }
            // Both faces: each part is a single sheet.
            Modules.Materials.SetCull(material, false);
            // The caller owns the returned material; both wing materials are created once and
            // shared by every wing part.
            return material;
        }

        private static void AddTokens()
        {
            // Compile-time concatenation, so s is TOKEN followed by "SHARINGAN_"; adding "NAME"
            // matches the key CreateItem builds.
            const string s = TOKEN + "SHARINGAN_";
            const string w = TOKEN + "WINGS_";
            Modules.Language.Add(s + "NAME", "Sharingan Eye");
            Modules.Language.Add(s + "PICKUP", "Periodically read an incoming attack: it misses, and your hits on the attacker are critical. More copies turn it back on them.");
            Modules.Language.Add(s + "DESC", "Every <style=cIsUtility>6s</style>, the <style=cIsUtility>Sharingan</style> reads the next attack aimed at you: it <style=cIsHealing>misses</style>, and its attacker is <style=cIsDamage>marked</style> for <style=cIsUtility>3s</style>: your hits on it are always <style=cIsDamage>critical</style>.\n<style=cStack>Level II:</style> <style=cIsUtility>Copy</style>: every <style=cIsUtility>4.5s</style>, and the blow goes back for <style=cIsDamage>800%</style> base damage.\n<style=cStack>Level III:</style> <style=cIsUtility>Tsukuyomi</style>: every <style=cIsUtility>4s</style>: the attacker is <style=cIsUtility>stunned 2s</style> (never a boss) and takes <style=cIsDamage>+20% damage</style> from everyone.");
            Modules.Language.Add(s + "LORE", "The red eye of the Uchiha sees a blow before it is thrown: the shoulder that tenses, the chakra that gathers, the step that gives it away. What it sees it never forgets. Taken from the night at the Valley of the End, it still turns its three tomoe when danger comes.");
            Modules.Language.Add(w + "NAME", "Cursed Seal Wings");
            Modules.Language.Add(w + "PICKUP", "Two more jumps and faster steps. Hold jump in the air to glide. More copies fly, and dive.");
            Modules.Language.Add(w + "DESC", "<style=cIsUtility>+2</style> maximum <style=cIsUtility>jumps</style> and <style=cIsUtility>+25%</style> <style=cIsUtility>movement speed</style>. <style=cIsUtility>Hold jump</style> while falling to <style=cIsUtility>glide</style>.\n<style=cStack>Level II:</style> <style=cIsUtility>Flight</style>: holding jump lifts you for <style=cIsUtility>3s</style>, back when you land.\n<style=cStack>Level III:</style> <style=cIsUtility>5s</style> of flight; <style=cIsUtility>look down</style> while holding jump to <style=cIsDamage>dive</style>: the landing strikes for <style=cIsDamage>2000%</style> in <style=cIsDamage>10m</style>, and you deal <style=cIsDamage>+40% damage</style> for <style=cIsUtility>4s</style>.");
            Modules.Language.Add(w + "LORE", "The second state of Orochimaru's seal reshapes the body it eats: grey skin, a dark star on the face, and from the back two great hands that open into wings. They carry their bearer over the gorge as easily as over a puddle, and each flight asks a little more of him in return.");

            // Spanish, for both regional variants.
            foreach (string lang in new[] { "es-419", "es-ES" })
            {
                // The extra argument registers the same key under each Spanish language code,
                // leaving the English default entries above in place.
                Modules.Language.Add(s + "NAME", "Ojo del Sharingan", lang);
                Modules.Language.Add(s + "PICKUP", "De vez en cuando lees un ataque que te llega: falla, y tus golpes al atacante son críticos. Más copias se lo devuelven.", lang);
                Modules.Language.Add(s + "DESC", "Cada <style=cIsUtility>6 s</style>, el <style=cIsUtility>Sharingan</style> lee el siguiente ataque que te lanzan: <style=cIsHealing>falla</style>, y su atacante queda <style=cIsDamage>marcado</style> <style=cIsUtility>3 s</style>: tus golpes sobre él son siempre <style=cIsDamage>críticos</style>.\n<style=cStack>Nivel II:</style> <style=cIsUtility>Copia</style>: cada <style=cIsUtility>4,5 s</style>, y el golpe le vuelve con un <style=cIsDamage>800 %</style> de daño base.\n<style=cStack>Nivel III:</style> <style=cIsUtility>Tsukuyomi</style>: cada <style=cIsUtility>4 s</style>: el atacante queda <style=cIsUtility>aturdido 2 s</style> (nunca un jefe) y recibe un <style=cIsDamage>+20 % de daño</style> de todos.", lang);
                Modules.Language.Add(s + "LORE", "El ojo rojo de los Uchiha ve un golpe antes de que llegue: el hombro que se tensa, el chakra que se reúne, el paso que lo delata. Lo que ve, no lo olvida. Arrancado de la noche del Valle del Fin, aún gira sus tres tomoe cuando llega el peligro.", lang);
                Modules.Language.Add(w + "NAME", "Alas del Sello", lang);
                Modules.Language.Add(w + "PICKUP", "Dos saltos más y pasos más rápidos. Mantén el salto en el aire para planear. Más copias vuelan y caen en picado.", lang);
                Modules.Language.Add(w + "DESC", "<style=cIsUtility>+2</style> <style=cIsUtility>saltos</style> y <style=cIsUtility>+25 %</style> de <style=cIsUtility>velocidad de movimiento</style>. <style=cIsUtility>Mantén el salto</style> mientras caes para <style=cIsUtility>planear</style>.\n<style=cStack>Nivel II:</style> <style=cIsUtility>Vuelo</style>: mantener el salto te eleva <style=cIsUtility>3 s</style>, se recupera al aterrizar.\n<style=cStack>Nivel III:</style> <style=cIsUtility>5 s</style> de vuelo; <style=cIsUtility>mira abajo</style> manteniendo el salto para caer <style=cIsDamage>en picado</style>: el aterrizaje golpea con un <style=cIsDamage>2000 %</style> en <style=cIsDamage>10 m</style>, y haces un <style=cIsDamage>+40 % de daño</style> durante <style=cIsUtility>4 s</style>.", lang);
                Modules.Language.Add(w + "LORE", "El segundo estado del sello de Orochimaru rehace el cuerpo que devora: piel gris, una estrella oscura en la cara y, de la espalda, dos grandes manos que se abren en alas. Llevan a su portador sobre el desfiladero como sobre un charco, y cada vuelo le pide un poco más a cambio.", lang);
            }
        }

        // A mesh assembled by index rather than by hand: every vertex the construction asks
        // for, in one place, so the builders read as shapes and not as arithmetic.
        internal class Shape
        {
            /// <summary>
            /// One entry per triangle corner, never shared between triangles.
            /// </summary>
            private readonly List<Vector3> vertices = new List<Vector3>();
            /// <summary>
            /// One index list per submesh; Triangle appends to the list named by its submesh index.
            /// </summary>
            private readonly List<List<int>> submeshes = new List<List<int>>();

            /// <summary>
            /// The submesh count is fixed here; passing a larger index to any drawing call throws.
            /// </summary>
            public Shape(int submeshCount)
            {
                for (int i = 0; i < submeshCount; i++)
                {
                    submeshes.Add(new List<int>());
                }
            }

            public void Triangle(int submesh, Vector3 a, Vector3 b, Vector3 c)
            {
                // Corners are appended, not looked up, so a quad costs six vertices. Because no
                // vertex is shared, RecalculateNormals in Build gives every triangle its own flat
                // normal.
                int i = vertices.Count;
                vertices.Add(a);
                vertices.Add(b);
                vertices.Add(c);
                submeshes[submesh].Add(i);
                submeshes[submesh].Add(i + 1);
                submeshes[submesh].Add(i + 2);
            }

            public void Quad(int submesh, Vector3 a, Vector3 b, Vector3 c, Vector3 d)
            {
                // Split along the a–c diagonal, so the four corners must be given in order around
                // the outline; a crossed order makes the two triangles overlap instead of tiling.
                Triangle(submesh, a, b, c);
                Triangle(submesh, a, c, d);
            }

            public void Disc(int submesh, Vector2 center, float radius, float z, int segments)
            {
                Vector3 hub = new Vector3(center.x, center.y, z);
                // A fan around one hub vertex: 16 segments give 16 triangles and 48 vertices, each
                // rim point taken in the order i+1 then i.
                for (int i = 0; i < segments; i++)
                {
                    Triangle(submesh, hub, Point(center, radius, z, (i + 1f) / segments), Point(center, radius, z, i / (float)segments));
                }
            }

            public void Ring(int submesh, float inner, float outer, float z, int segments)
            {
                // An annulus about the origin only. Each segment joins inner a, inner b, outer b
                // and outer a, following the Quad corner order.
                for (int i = 0; i < segments; i++)
                {
                    float a = i / (float)segments;
                    float b = (i + 1f) / segments;
                    Quad(submesh, Point(Vector2.zero, inner, z, a), Point(Vector2.zero, inner, z, b), Point(Vector2.zero, outer, z, b), Point(Vector2.zero, outer, z, a));
                }
            }

            private static Vector3 Point(Vector2 center, float radius, float z, float turn)
            {
                // turn is a fraction of a full circle, e.g. 0.25 gives the point straight above
                // the centre at the given radius.
                float angle = turn * Mathf.PI * 2f;
                return new Vector3(center.x + Mathf.Cos(angle) * radius, center.y + Mathf.Sin(angle) * radius, z);
            }

            public Mesh Build(string name)
            {
                Mesh mesh = new Mesh();
                mesh.name = name;
                mesh.SetVertices(vertices);
                // The submesh count has to be set before SetTriangles can address each index.
                mesh.subMeshCount = submeshes.Count;
                for (int i = 0; i < submeshes.Count; i++)
                {
                    mesh.SetTriangles(submeshes[i], i);
                }
                // Normals come from the winding, which is why Mirrored restores the winding before
                // recalculating.
                mesh.RecalculateNormals();
                mesh.RecalculateBounds();
                return mesh;
            }
        }
    }

    // Two extra jumps and a little more movement speed, plus glide, flight and dive by stack.
    public static class SealWingsItem
    {
        /// <summary>
        /// A flat bonus: OnGetStatCoefficients adds it once for any positive count, so extra copies
        /// add no more speed or jumps.
        /// </summary>
        public const float moveSpeed = 0.25f;
        public const int jumps = 2;

        /// <summary>
        /// Vertical speed that flight eases toward while jump is held.
        /// </summary>
        private const float climb = 11f;
        private const float airSpeed = 1.15f;
        /// <summary>
        /// Speed along the aim, or straight down, for every tick of a dive.
        /// </summary>
        private const float diveSpeed = 48f;
        /// <summary>
        /// The aim's vertical component must fall below this, about 44 degrees below the horizon,
        /// to start a dive.
        /// </summary>
        private const float diveAim = -0.7f;
        /// <summary>
        /// Multiplied by the body's damage stat, so a body with 12 damage lands a 240-damage blast.
        /// </summary>
        private const float diveDamage = 20f; // 2000% of base
        private const float diveRadius = 10f;
        private const float diveBonus = 0.4f; // +40% damage
        private const float diveBonusTime = 4f;
        public static BuffDef diveBuff;
        public static BuffDef landBuff;
        public static BuffDef strikeBuff;
        // Holding jump while falling slows the descent to a fixed rate.
        private const float glideFall = 3.5f;
        /// <summary>
        /// Deceleration applied toward the glide rate, in units per second squared.
        /// </summary>
        private const float glideBrake = 70f;
        /// <summary>
        /// Length of every signal buff; longer than signalEvery, so a steady glide refreshes it
        /// before it lapses.
        /// </summary>
        private const float glideSignal = 0.3f;
        private const float signalEvery = 0.15f;
        // The animation polls this rather than reading the physics state.
        public static BuffDef glideBuff;

        // One mesh per side, mirrored in code rather than authored twice.
        private static Mesh rightWing;
        /// <summary>
        /// Built once by Shapes and shared by every pickup and every character's wings.
        /// </summary>
        private static Mesh leftWing;
        private static Material skin;
        private static Material membrane;

        public static void Init()
        {
            Shapes();
            // The three hidden buffs act as signals between authority, server and animation; only
            // the strike buff shows on the HUD.
            glideBuff = Modules.Content.CreateAndAddBuff("SasukeShippudenSealWingsGlide", null, new Color(0.5f, 0.46f, 0.52f), false, false);
            glideBuff.isHidden = true;
            diveBuff = Modules.Content.CreateAndAddBuff("SasukeShippudenSealWingsDive", null, new Color(0.5f, 0.46f, 0.52f), false, false);
            diveBuff.isHidden = true;
            landBuff = Modules.Content.CreateAndAddBuff("SasukeShippudenSealWingsLand", null, new Color(0.5f, 0.46f, 0.52f), false, false);
            landBuff.isHidden = true;
            strikeBuff = Modules.Content.CreateAndAddBuff("SasukeShippudenSealWingsStrike", null, new Color(0.75f, 0.45f, 0.9f), false, false);
            R2API.RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
        }

        private static void OnGetStatCoefficients(CharacterBody body, R2API.RecalculateStatsAPI.StatHookEventArgs args)
        {
            // No def or no copies means no bonus at all.
            if ((body.inventory && SasukeItems.wings ? body.inventory.GetItemCountEffective(SasukeItems.wings) : 0) <= 0) { return; }
            args.jumpCountAdd += jumps;
            args.moveSpeedMultAdd += moveSpeed;
            // The damage bonus applies only while the strike buff lasts after a dive landing.
            if (strikeBuff && body.HasBuff(strikeBuff)) { args.damageMultAdd += diveBonus; }
        }

        private static void Shapes()
        {
            // Idempotent: the first caller builds both meshes and both materials, and later calls
            // return at once.
            if (rightWing) { return; }
            skin = SasukeItems.Flat("matSasukeShippudenSealWingSkin", new Color(0.64f, 0.57f, 0.53f), 0f);
            membrane = SasukeItems.Flat("matSasukeShippudenSealWingWeb", new Color(0.45f, 0.38f, 0.37f), 0f);

            // The right wing: knuckle bones from the wrist, a membrane fan between each pair.
            Vector2 wrist = new Vector2(0.42f, 0.34f);
            // Each row holds a knuckle and then its finger tip, running from the top finger round
            // to the bottom.
            Vector2[,] knuckles =
            {
                { new Vector2(0.55f, 0.72f), new Vector2(0.62f, 1.10f) },
                { new Vector2(0.78f, 0.66f), new Vector2(1.02f, 0.98f) },
                { new Vector2(0.90f, 0.46f), new Vector2(1.34f, 0.62f) },
                { new Vector2(0.92f, 0.24f), new Vector2(1.38f, 0.18f) },
                { new Vector2(0.80f, 0.06f), new Vector2(1.12f, -0.24f) },
            };
            SasukeItems.Shape shape = new SasukeItems.Shape(2);
            // Four webs, each filling the gap between one finger and the next.
            for (int k = 0; k < knuckles.GetLength(0) - 1; k++)
            {
                Web(shape, wrist, knuckles[k, 0], knuckles[k, 1], knuckles[k + 1, 1], knuckles[k + 1, 0]);
            }
            // The closing web runs from the last knuckle back to the root.
            Web(shape, wrist, knuckles[4, 0], knuckles[4, 1], new Vector2(0.08f, -0.08f), Vector2.zero);

            // The bones are drawn twice, just in front of and just behind the membrane plane at z
            // 0, so they stand off it on both faces.
            foreach (float z in new[] { -0.014f, 0.014f })
            {
                // The arm bone from the root at the origin out to the wrist.
                Bone(shape, new Vector2[] { Vector2.zero, wrist }, new[] { 0.07f, 0.08f }, z);
                // A round wrist joint covering the point where every bone meets.
                shape.Disc(0, wrist, 0.12f, z, 16);
                for (int k = 0; k < knuckles.GetLength(0); k++)
                {
                    Vector2 tip = knuckles[k, 1];
                    Vector2 springsFrom = knuckles[k, 0];
                    // Each bone runs a little past its tip, tapering to a point.
                    Vector2 direction = (tip - springsFrom).normalized;
                    Vector2 extended = tip + direction * 0.10f;
                    // Four points give three segments: wrist to knuckle, knuckle to tip and tip to
                    // the extended point, where the half-width of 0 closes the bone to a point.
                    Bone(shape, new[] { wrist, springsFrom, tip, extended }, new[] { 0.045f, 0.036f, 0.014f, 0f }, z);
                }
            }
            // Submesh 0 holds the bones and submesh 1 the membrane, matching the skin and membrane
            // material order in Pair.
            rightWing = shape.Build("SasukeShippudenSealWingRight");
            leftWing = Mirrored(rightWing, "SasukeShippudenSealWingLeft");
        }

        // One bone seen along its length, tapering along the given half-widths.
        private static void Bone(SasukeItems.Shape shape, Vector2[] points, float[] halves, float z)
        {
            // Only read once i is above zero, after the first point has filled them.
            Vector3 lastL = Vector3.zero, lastR = Vector3.zero;
            for (int i = 0; i < points.Length; i++)
            {
                // The normal at a point is taken from its neighbours, so a bone can be bent
                // simply by giving it three points instead of two.
                Vector2 direction = i < points.Length - 1 ? points[i + 1] - points[i] : points[i] - points[i - 1];
                // The direction turned a quarter turn and sized to this point's half-width; for
                // the arm, direction (0.42, 0.34) gives about (-0.044, 0.055) at 0.07.
                Vector2 across = new Vector2(-direction.y, direction.x).normalized * halves[i];
                Vector3 l = new Vector3(points[i].x + across.x, points[i].y + across.y, z);
                Vector3 r = new Vector3(points[i].x - across.x, points[i].y - across.y, z);
                // Each segment becomes one quad between the previous pair of edge points and this
                // pair.
                if (i > 0) { shape.Quad(0, lastL, l, r, lastR); }
                lastL = l;
                lastR = r;
            }
        }

        // Each web is a fan from the wrist; the outer edge between the two tips bulges
        // inward on a quadratic arc.
        private static void Web(SasukeItems.Shape shape, Vector2 wrist, Vector2 knuckleA, Vector2 tipA, Vector2 tipB, Vector2 knuckleB)
        {
            List<Vector2> outer = new List<Vector2> { knuckleA, tipA };
            // The midpoint of the two tips pulled 42% of the way toward the wrist. For the first
            // web this gives (0.652, 0.746), so half way along, the edge lies at (0.736, 0.893),
            // inside the straight line between the tips.
            Vector2 control = Vector2.Lerp(Vector2.Lerp(tipA, tipB, 0.5f), wrist, 0.42f);
            const int steps = 7;
            for (int i = 1; i < steps; i++)
            {
                float t = i / (float)steps;
                // The quadratic Bezier from tipA through the control toward tipB; t runs 1/7 to
                // 6/7, since both tips are added as exact points.
                outer.Add((1f - t) * (1f - t) * tipA + 2f * (1f - t) * t * control + t * t * tipB);
            }
            outer.Add(tipB);
            outer.Add(knuckleB);
            // Converting to Vector3 puts the hub at z 0, the membrane plane between the two bone
            // layers.
            Vector3 hub = wrist;
            // Ten outline points give a fan of nine triangles per web, all on submesh 1.
            for (int i = 0; i < outer.Count - 1; i++)
            {
                shape.Triangle(1, hub, outer[i], outer[i + 1]);
            }
        }

        // From the assembled mesh rather than by authoring a second one: mirrored in x, with
        // the winding the mirror itself reverses put back.
        private static Mesh Mirrored(Mesh source, string name)
        {
            Mesh mesh = new Mesh();
            mesh.name = name;
            // Unity returns a copy of the vertex array here, so negating x leaves the right wing
            // untouched.
            Vector3[] vertices = source.vertices;
            for (int i = 0; i < vertices.Length; i++) { vertices[i].x = -vertices[i].x; }
            mesh.vertices = vertices;
            mesh.subMeshCount = source.subMeshCount;
            for (int submesh = 0; submesh < source.subMeshCount; submesh++)
            {
                int[] triangles = source.GetTriangles(submesh);
                // Negating x turns every triangle's winding around; swapping the second and third
                // index turns it back, so the recalculated normals face the same way as on the
                // right wing.
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    int swap = triangles[i + 1];
                    triangles[i + 1] = triangles[i + 2];
                    triangles[i + 2] = swap;
                }
                mesh.SetTriangles(triangles, submesh);
            }
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        // The two wings the pickup and the character both show, under the given holder.
        private static void Pair(Transform holder, out Transform right, out Transform left)
        {
            right = new GameObject("RightWing").transform;
            right.SetParent(holder, false);
            // The two wings start 0.1 apart on each side of the holder's centre.
            right.localPosition = new Vector3(0.1f, 0f, 0f);
            // Skin covers the bones and membrane covers the webs, in submesh order.
            SasukeItems.Part(right, "Wing", rightWing, skin, membrane);
            left = new GameObject("LeftWing").transform;
            left.SetParent(holder, false);
            left.localPosition = new Vector3(-0.1f, 0f, 0f);
            SasukeItems.Part(left, "Wing", leftWing, skin, membrane);
        }

        // Spread and beat in the wing's own axes, set the same way for the pickup and the
        // character: at spread 1 and beat 0 this is the pair the pickup has.
        private static void Pose(Transform right, Transform left, float spread, float beat)
        {
            // Spread 0 gives reach 80 and lift -30, folded back; spread 1 gives 22 and 8. At 0.5
            // the pose is reach 51, lift -11 plus the beat, at scale 0.625.
            float reach = Mathf.Lerp(80f, 22f, spread);
            float lift = Mathf.Lerp(-30f, 8f, spread) + beat;
            right.localRotation = Quaternion.Euler(0f, reach, lift);
            // The left wing takes the negated yaw and roll, so the two poses mirror each other
            // across the holder.
            left.localRotation = Quaternion.Euler(0f, -reach, -lift);
            right.localScale = left.localScale = Vector3.one * Mathf.Lerp(0.25f, 1f, spread);
        }

        public static GameObject PickupModel()
        {
            // Called here because SasukeItems.Init builds the pickup before SealWingsItem.Init
            // runs.
            Shapes();
            return SasukeItems.Pickup("SasukeShippudenSealWingsPickup", 0.55f, model =>
            {
                Pair(model, out Transform right, out Transform left);
                Pose(right, left, 1f, 0f);
            });
        }

        // Flight time per copy: none at one, three seconds at two, five at three.
        private static readonly float[] flightTime = { 0f, 3f, 5f };

        /// <summary>
        /// One per body holding the wings. Motion runs only on the body's authority, the landing
        /// blast only on the server, and the wing display on every instance.
        /// </summary>
        public class Behavior : CharacterBody.ItemBehavior
        {
            /// <summary>
            /// Seconds for the spread to go from 0 to 1 on opening, and from 1 to 0 on folding.
            /// </summary>
            const float openTime = 0.18f;
            const float foldTime = 0.25f;
            const float beatDegrees = 7f;
            const float beatSpeed = 3.2f;

            /// <summary>
            /// True only for the tick in which this instance steered the motor; Update reads it
            /// alongside the replicated glide buff.
            /// </summary>
            bool gliding;
            float signalTimer;
            /// <summary>
            /// Seconds of flight left, refilled on each landing from flightTime.
            /// </summary>
            float flightLeft;
            /// <summary>
            /// Seconds jump has been held in the air; it resets whenever jump is released or the
            /// body lands.
            /// </summary>
            float jumpHeld;
            bool diving;
            /// <summary>
            /// The dive state seen by the previous Server call, used to spot the change.
            /// </summary>
            bool wasDiving;
            float spread;
            bool flapped;
            Transform holder, right, left;

            void FixedUpdate()
            {
                gliding = false;
                // Runs before the authority check, so every instance, including the server's,
                // reacts to the dive and landing buffs.
                Server();
                if (!body || !body.hasEffectiveAuthority || !glideBuff) { return; }
                CharacterMotor motor = body.characterMotor;
                InputBankTest inputs = body.inputBank;
                // More than three copies act as three.
                int wings = Mathf.Clamp(stack, 1, 3);

                if (motor && motor.isGrounded)
                {
                    // E.g. two copies refill three seconds of flight.
                    flightLeft = flightTime[wings - 1];
                    jumpHeld = 0f;
                    // Landing in a dive is what triggers the blast on the server.
                    if (diving)
                    {
                        // Landing from a dive raises the short land buff; the server's Server call
                        // fires the blast while it lasts.
                        body.AddTimedBuffAuthority(landBuff.buffIndex, glideSignal);
                        diving = false;
                    }
                }
                // The cursed seal form turns off every wings movement here.
                if (!motor || !inputs || Survivors.SasukeShippuden.CursedSeal.CursedSealContent.IsTransformed(body)) { return; }
                if (motor.isGrounded || !inputs.jump.down)
                {
                    jumpHeld = 0f;
                    // Past this block only a dive still falling continues without jump held, so a
                    // dive runs until landing even after release.
                    if (!motor.isGrounded && !diving) { return; }
                    if (motor.isGrounded) { return; }
                }
                jumpHeld += Time.fixedDeltaTime;

                // A downward aim while the jump is held starts the dive (three copies).
                if (wings >= 3 && (diving || inputs.aimDirection.y < diveAim))
                {
                    diving = true;
                    // Aiming anywhere below the horizon dives along the aim at full speed;
                    // otherwise the body drops straight down.
                    motor.velocity = inputs.aimDirection.y < 0f ? inputs.aimDirection * diveSpeed : Vector3.down * diveSpeed;
                    // Re-applied every tick, so it lapses about half a second after the dive ends,
                    // which is what clears the fall-damage immunity.
                    body.AddTimedBuffAuthority(diveBuff.buffIndex, 0.5f);
                    gliding = true;
                    Signal();
                    return;
                }
                // The 0.2 s hold keeps a plain jump tap from starting flight.
                if (wings >= 2 && flightLeft > 0f && jumpHeld > 0.2f)
                {
                    flightLeft -= Time.fixedDeltaTime;
                    // With a 0.02 s step the upward speed changes by at most 1.2 per tick toward
                    // the climb speed.
                    motor.velocity.y = Mathf.MoveTowards(motor.velocity.y, climb, 60f * Time.fixedDeltaTime);
                    gliding = true;
                    Signal();
                    return;
                }
                // Gliding only brakes a fall; rising bodies are left alone.
                if (motor.velocity.y >= 0f) { return; }
                gliding = true;
                if (motor.velocity.y < -glideFall)
                {
                    // From -20 at a 0.02 s step, each tick brakes 1.4, so the glide rate is
                    // reached in about twelve ticks; falls already slower than 3.5 are not
                    // touched.
                    motor.velocity.y = Mathf.MoveTowards(motor.velocity.y, -glideFall, glideBrake * Time.fixedDeltaTime);
                }
                Signal();
            }

            // The animation reads an expiring buff rather than the physics state, so the wings
            // stay open between jumps instead of flickering with the ground.
            void Signal()
            {
                // The timer only counts down while signalling, and the first call after a pause
                // sends the buff at once.
                signalTimer -= Time.fixedDeltaTime;
                if (signalTimer <= 0f) { signalTimer = signalEvery; body.AddTimedBuffAuthority(glideBuff.buffIndex, glideSignal); }
            }

            // The dive's result on the server: the blast, the strike bonus and the effect.
            void Server()
            {
                if (!body) { return; }
                // Read from the buff, not the diving field, so non-authority instances, the server
                // included, follow the dive too.
                bool down = diveBuff && body.HasBuff(diveBuff);
                if (down != wasDiving || down)
                {
                    // Set on each tick the dive buff is present, ahead of the 48 per second
                    // impact, and cleared when it lapses unless the form or a launch flight holds it.
                    if (down) { body.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage; }
                    else if (!Survivors.SasukeShippuden.CursedSeal.CursedSealContent.IsTransformed(body) && !GetComponent<Components.LaunchFlight>()) { body.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage; }
                    wasDiving = down;
                }
                // Only the server fires the blast, and only while the land buff is present.
                if (!NetworkServer.active || !landBuff || !body.HasBuff(landBuff) || !body.teamComponent) { return; }
                // Cleared first, so each landing fires a single blast.
                body.ClearTimedBuffs(landBuff);
                // Blast of 10 m with no falloff: every target in range takes the full 20 times the
                // body's damage, and the attacker itself is never hit.
                new BlastAttack
                {
                    attacker = gameObject, inflictor = gameObject,
                    teamIndex = body.teamComponent.teamIndex,
                    position = body.footPosition, radius = diveRadius,
                    baseDamage = body.damage * diveDamage, baseForce = 1500f,
                    procCoefficient = 1f, crit = body.RollCrit(),
                    falloffModel = BlastAttack.FalloffModel.None,
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    damageColorIndex = DamageColorIndex.Bleed,
                    damageType = DamageTypeCombo.Generic
                }.Fire();
                // The bonus window is the damage he deals after the landing.
                body.AddTimedBuff(strikeBuff, diveBonusTime);
                // The ground burst on top of it.
                GameObject burst = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Common_VFX.OmniExplosionVFXQuick_prefab).WaitForCompletion();
                // Passing true sends the effect to the clients as well.
                if (burst) { EffectManager.SpawnEffect(burst, new EffectData { origin = body.footPosition, scale = diveRadius }, true); }
            }

            void Update()
            {
                // The local gliding flag or the replicated glide buff opens the wings, so other
                // players see them open while the buff lasts.
                bool open = body && (gliding || body.HasBuff(glideBuff))
                    && body.healthComponent && body.healthComponent.alive
                    && !Survivors.SasukeShippuden.CursedSeal.CursedSealContent.IsTransformed(body);
                // The step per frame is the frame time divided by the open or fold duration, so a
                // full open takes 0.18 s and a full fold 0.25 s.
                spread = Mathf.MoveTowards(spread, open ? 1f : 0f, Time.deltaTime / (open ? openTime : foldTime));
                // Once per open.
                if (open && !flapped) { Util.PlaySound(Survivors.SasukeShippuden.CursedSeal.CursedSealSounds.flap, gameObject); }
                // Remembering this frame's state makes the sound play only on the frame the wings
                // start to open.
                flapped = open;

                // The holder is made lazily, the first time the wings open, and only after the
                // meshes exist.
                if (spread > 0f && !holder && rightWing)
                {
                    holder = new GameObject("SasukeShippudenSealWings").transform;
                    holder.SetParent(body.transform, false);
                    Pair(holder, out right, out left);
                }
                // Hidden while fully folded; SetActive is called only when the state actually
                // changes.
                if (holder && holder.gameObject.activeSelf != spread > 0f) { holder.gameObject.SetActive(spread > 0f); }
            }

            // The holder sits behind the chest bone, facing the model's flat forward, scaled
            // with the body's radius; the spread eases in and out.
            void LateUpdate()
            {
                // Placed in LateUpdate, after animation, so the chest bone's position is the
                // current one.
                if (!holder || spread <= 0f) { return; }
                Transform model = body.modelLocator ? body.modelLocator.modelTransform : null;
                Vector3 facing = model ? model.forward : body.transform.forward;
                facing.y = 0f;
                // A facing close to vertical flattens to almost nothing, so the body's own forward
                // is used instead.
                if (facing.sqrMagnitude < 1e-3f) { facing = body.transform.forward; }
                facing.Normalize();
                ChildLocator locator = model ? model.GetComponent<ChildLocator>() : null;
                Transform chest = locator ? locator.FindChild("Chest") : null;
                // Scales with radius relative to 0.5, clamped: radius 1 gives 2, times 0.85, a
                // holder scale of 1.7.
                float fit = Mathf.Clamp(body.radius / 0.5f, 0.8f, 3f);
                // Without a Chest child the shoulder is taken from the core, raised by 0.4 radius;
                // either way it moves 0.55 radius behind along the facing.
                Vector3 shoulder = (chest ? chest.position : body.corePosition + Vector3.up * body.radius * 0.4f) - facing * body.radius * 0.55f;
                holder.SetPositionAndRotation(shoulder, Quaternion.LookRotation(facing, Vector3.up));
                holder.localScale = Vector3.one * fit * 0.85f;

                // A sine of about 1.96 s period, 7 degrees at full spread, fading out as the wings
                // fold.
                float beat = Mathf.Sin(Time.time * beatSpeed) * beatDegrees * spread;
                // Smoothstep on the spread eases both ends, e.g. 0.25 becomes 0.156 while 0.5
                // stays 0.5.
                SealWingsItem.Pose(right, left, spread * spread * (3f - 2f * spread), beat);
            }

            void OnDestroy()
            {
                // The holder is parented to the body, not to this component, so it would outlive
                // the behavior without this.
                if (holder) { Destroy(holder.gameObject); }
            }
        }
    }
}
