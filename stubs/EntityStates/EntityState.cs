// Stand-in for the game's EntityStates's EntityStates.EntityState: the members the mod calls, not the real library.
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace EntityStates
{
    /// <summary>
    /// A state run by an EntityStateMachine. The machine sets <see cref="outer"/> before OnEnter;
    /// the body parts are looked up on the machine's object. The local player hosts, so every
    /// state has authority. fixedAge and age grow in the base FixedUpdate and Update, which the
    /// states call first.
    /// </summary>
    public partial class EntityState
    {
        public EntityStateMachine outer;

        public float age { get; protected set; }
        public float fixedAge { get; protected set; }

        public GameObject gameObject => outer ? outer.gameObject : null;
        public Transform transform => outer ? outer.transform : null;
        public bool isAuthority => true;

        public CharacterBody characterBody => GetComponent<CharacterBody>();
        public CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public ModelLocator modelLocator => GetComponent<ModelLocator>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();

        public virtual void OnEnter() { }

        public virtual void OnExit() { }

        public virtual void FixedUpdate()
        {
            fixedAge += Time.fixedDeltaTime;
        }

        public virtual void Update()
        {
            age += Time.deltaTime;
        }

        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        public virtual void OnSerialize(NetworkWriter writer) { }

        public virtual void OnDeserialize(NetworkReader reader) { }

        public T GetComponent<T>()
        {
            return outer ? outer.GetComponent<T>() : default;
        }

        public Transform GetModelTransform()
        {
            ModelLocator locator = modelLocator;
            return locator ? locator.modelTransform : null;
        }

        public ChildLocator GetModelChildLocator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<ChildLocator>() : null;
        }

        public Animator GetModelAnimator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<Animator>() : null;
        }

        public AimAnimator GetAimAnimator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<AimAnimator>() : null;
        }

        // The state plays on that layer of the model's animator, which records it. The placeholder
        // clips have no length to fit to a duration, so the rate parameter is left as it is.
        public void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration, float transition = 0f)
        {
            Animator animator = GetModelAnimator();
            if (animator) animator.PlayInFixedTime(animationStateName, animator.GetLayerIndex(layerName), 0f);
        }

        public void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration)
        {
            Animator animator = GetModelAnimator();
            if (animator) animator.CrossFadeInFixedTime(animationStateName, crossfadeDuration, animator.GetLayerIndex(layerName));
        }

        public void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration)
        {
            PlayCrossfade(layerName, animationStateName, crossfadeDuration);
        }

        public static void Destroy(Object obj, float t) => Object.Destroy(obj, t);

        public static void Destroy(Object obj) => Object.Destroy(obj);

        public static GameObject Instantiate(GameObject original, Transform parent) => Object.Instantiate(original, parent);
    }
}
