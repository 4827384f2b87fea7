namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    using UnityEngine;

    // Lightning shapes: a midpoint-displacement jag, a tilted direction, seed offsets, and the line-making the bolts and the cast share.
    internal static class Jag
    {
        // A recursive midpoint-displacement jag: every level halves the gap and pushes the midpoint sideways. roughness scales the push
        // to the gap length; maxPush caps any one push. The first coarseLevels levels take their pushes from coarse instead of at random.
        public static void Fill(Vector3[] points, Vector3 from, Vector3 to, float roughness, Vector3[] coarse = null, int coarseLevels = 0, float maxPush = float.MaxValue)
        {
            int last = points.Length - 1;
            points[0] = from;
            points[last] = to;
            int level = 0;
            // Every point is filled only when Length − 1 is a power of two. For example, 9 points
            // give steps 8, 4, 2.
            for (int step = last; step > 1; step /= 2)
            {
                for (int lo = 0; lo + step <= last; lo += step)
                {
                    int mid = lo + (step / 2);
                    Vector3 along = points[lo + step] - points[lo];
                    // When coarse is given it needs at least as many entries as points.
                    Vector3 shove = coarse != null && level < coarseLevels ? coarse[mid] : Random.insideUnitSphere;
                    // Removes the part along the gap, so the push is purely sideways.
                    shove -= Vector3.Project(shove, along);
                    // The push scales with gap × roughness and never exceeds maxPush.
                    points[mid] = ((points[lo] + points[lo + step]) * 0.5f) + (shove * Mathf.Min(along.magnitude * roughness, maxPush));
                }

                level++;
            }
        }

        /// <summary>Random offsets inside the unit sphere, one per point.</summary>
        public static Vector3[] Seeds(int count)
        {
            Vector3[] seeds = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                seeds[i] = Random.insideUnitSphere;
            }

            return seeds;
        }

        /// <summary>Unit vector tilted `degrees` off `along` toward a random side.</summary>
        public static Vector3 Off(Vector3 along, float degrees)
        {
            Vector3 side = Vector3.Cross(along, Random.onUnitSphere);
            // A random vector parallel to along gives no side. In that case up is tried, then
            // right, which also covers a zero along.
            if (side.sqrMagnitude < 0.0001f)
            {
                side = Vector3.Cross(along, Vector3.up);
            }

            if (side.sqrMagnitude < 0.0001f)
            {
                side = Vector3.right;
            }

            float tilt = degrees * Mathf.Deg2Rad;
            // 0° returns along itself and 90° returns the pure side direction.
            return (along.normalized * Mathf.Cos(tilt) + side.normalized * Mathf.Sin(tilt)).normalized;
        }

        /// <summary>A bolt's line renderer, parented under `parent`.</summary>
        public static LineRenderer Line(Transform parent, string name, Material material, int points)
        {
            GameObject line = new GameObject(name);
            line.transform.SetParent(parent, false);
            LineRenderer render = line.AddComponent<LineRenderer>();

            // Points are given in world space, so nothing follows the cast.
            render.useWorldSpace = true;
            render.positionCount = points;
            render.sharedMaterial = material;
            render.textureMode = LineTextureMode.Stretch;
            render.alignment = LineAlignment.View;
            render.numCapVertices = 2;
            render.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            render.receiveShadows = false;
            return render;
        }
    }
}
