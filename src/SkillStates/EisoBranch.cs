using System.Collections.Generic;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// The flash that goes off where the lightning meets a target. The trunk of a small bolt
    /// runs from the effect's start to the struck point, forks split off from it and simply
    /// stop, and a few short spikes fly on past the struck point.
    /// </summary>
    public class EisoBranch : MonoBehaviour
    {
        private const float lifetime = 0.5f;

        private readonly List<Fork> forks = new List<Fork>();
        private float age;
        private float nextRedraw;

        private void Start()
        {
            EffectComponent component = GetComponent<EffectComponent>();
            EffectData data = component ? component.effectData : null;
            // With no start point there is nothing to join: nothing is built, and Update stays
            // idle.
            if (data == null || data.start == Vector3.zero || !SasukeAssets.spearCoreMaterial)
            {
                return;
            }

            Transform owner = new GameObject("SasukeShippudenEisoBranchBolt").transform;
            // The lines live under this holder, which outlives the bolt by 0.05s.
            Destroy(owner.gameObject, lifetime + 0.05f);

            Fork trunk = Fork.Spike(owner, data.start, transform.position,
                0.55f, 0f, lifetime, true);
            trunk.grow = 0.07f;
            forks.Add(trunk);

            // A couple of boughs along the trunk, so the eye is still met with forks
            // rather than nothing but the line back to the cast.
            int branches = Random.Range(2, 4);
            for (int i = 0; i < branches; i++)
            {
                Fork bough = trunk.Branch(owner, Random.Range(0.25f, 0.75f),
                    Random.Range(18f, 35f), Random.Range(0.3f, 0.5f));
                forks.Add(bough);
                if (Random.value < 0.6f)
                {
                    // Twig width is 0.55 × 0.6 × 0.55 of the trunk's, about 0.18. That is below
                    // 0.2, so twigs get no halo.
                    forks.Add(bough.Branch(owner, Random.Range(0.35f, 0.7f),
                        Random.Range(18f, 35f), Random.Range(0.35f, 0.55f), 0.55f));
                }
            }

            // A handful of short spikes thrown on past the struck point, so the bolt reads as
            // forking out there instead of a single line joining two points.
            Vector3 backward = transform.position - data.start;
            for (int i = 0; i < 3; i++)
            {
                Fork spike = Fork.Spike(owner, transform.position,
                    transform.position + Jag.Off(backward, Random.Range(25f, 80f))
                    * Random.Range(0.9f, 1.6f), 0.25f, trunk.grow, lifetime, false);
                spike.grow = 0.04f;
                forks.Add(spike);
            }
        }

        private void Update()
        {
            // Drawing stops once the holder, and with it the trunk's line, is gone.
            if (forks.Count == 0 || !forks[0].line)
            {
                return;
            }

            age += Time.deltaTime;
            if (age < nextRedraw)
            {
                return;
            }

            nextRedraw = age + 0.04f;
            // Full until 0.1s, then down to 0.2 at 0.5s; at 0.3s it is 0.6.
            float alpha = Mathf.Clamp01(1.2f - age / lifetime);
            Color color = new Color(0.9f, 0.97f, 1f);
            // List order puts each parent before its children, as Fork.Draw requires.
            foreach (Fork fork in forks)
            {
                fork.Draw(age, alpha * Random.Range(0.85f, 1f), color);
            }
        }
    }
}
