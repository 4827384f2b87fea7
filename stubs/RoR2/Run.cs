// Stand-in for the game (RoR2)'s RoR2.Run: the members the mod calls, not the real library.
using System.Linq;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// A run in progress. Host entry, after ContentManager.LoadContentPacks:
    /// <c>Run.Start(survivorDef, difficulty, loadout)</c> makes the run, the local player (a NetworkUser
    /// and LocalUser, for whom the achievements are installed), begins a stand-in Stage, and
    /// spawns the survivor's body for the player's master (with a copy of the loadout) at the
    /// stage's spawn point in its preferred initial state (as the game does for a survivor without
    /// a drop pod), and opens the player's HUD (RoR2.UI.HUD.Open). The player's body is then
    /// <c>LocalUserManager.GetFirstLocalUser().cachedBody</c> after a tick, or
    /// <c>PlayerCharacterMasterController.instances[0].master.GetBody()</c> at once.
    /// <c>Run.instance.BeginGameOver(ending)</c> ends the run once: it raises onClientGameOverGlobal
    /// with the run's report. <c>Run.instance.AdvanceStage()</c> moves on as the teleporter does:
    /// the stage's bodies and the masters that aren't players' go, the next stage begins (its
    /// events raised) and each player's body spawns there anew. Starting another run replaces this
    /// one, its stage's bodies, its player's master and HUD; the local user stays, and the
    /// achievements installed for it stay installed.
    /// </summary>
    public partial class Run : MonoBehaviour
    {
        public static Run instance { get; private set; }

        public DifficultyIndex selectedDifficulty = DifficultyIndex.Normal;
        public int stageClearCount;

        private float fixedTime;
        private bool isGameOverServer;
        private CharacterMaster playerMaster;
        private RoR2.UI.HUD hud;

        // What the rival's rewards scale by: 1 as the run starts, a tenth more for each minute
        // played and a half more for each stage cleared.
        public float compensatedDifficultyCoefficient => 1f + fixedTime / 600f + 0.5f * stageClearCount;

        public int livingPlayerCount
        {
            get
            {
                int living = 0;
                foreach (PlayerCharacterMasterController player in PlayerCharacterMasterController.instances)
                {
                    CharacterBody body = player.master ? player.master.GetBody() : null;
                    if (body && body.healthComponent && body.healthComponent.alive) living++;
                }
                return living;
            }
        }

        public static Run Start(SurvivorDef survivorDef, DifficultyIndex difficulty = DifficultyIndex.Normal, Loadout loadout = null)
        {
            RoR2Application.EnsureInstance();
            // A new run replaces the one in progress, with its player.
            if (instance) instance.End();

            Run run = new GameObject("Run").AddComponent<Run>();
            instance = run;
            run.selectedDifficulty = difficulty;

            // The local player is made once and kept from run to run.
            LocalUser localUser = LocalUserManager.GetFirstLocalUser();
            if (localUser == null)
            {
                NetworkUser user = new GameObject("NetworkUser").AddComponent<NetworkUser>();
                user.isLocalPlayer = true;
                localUser = new LocalUser { currentNetworkUser = user };
                user.localUser = localUser;
                LocalUserManager.AddUser(localUser);
            }
            NetworkUser networkUser = localUser.currentNetworkUser;

            Stage stage = Stage.Begin();

            GameObject masterObject = new GameObject("PlayerMaster");
            CharacterMaster master = masterObject.AddComponent<CharacterMaster>();
            masterObject.AddComponent<Inventory>();
            masterObject.AddComponent<MinionOwnership>();
            masterObject.AddComponent<PlayerCharacterMasterController>().networkUser = networkUser;
            master.bodyPrefab = survivorDef ? survivorDef.bodyPrefab : null;
            master.teamIndex = TeamIndex.Player;
            master.loadout = loadout != null ? loadout.Clone() : null;
            networkUser.master = master;
            run.playerMaster = master;

            CharacterBody body = master.SpawnBody(stage.spawnPosition, Quaternion.identity);
            if (body) SetBodyStateToPreferredInitialState(body);
            // The local player's HUD, following the player's master.
            run.hud = RoR2.UI.HUD.Open(master);
            return run;
        }

        private void End()
        {
            ClearStage();
            if (playerMaster) DestroyImmediate(playerMaster.gameObject);
            if (hud) DestroyImmediate(hud.gameObject);
            DestroyImmediate(gameObject);
            instance = null;
        }

        // The teleporter's end of the stage: the next one begins and each player spawns there.
        public void AdvanceStage()
        {
            stageClearCount++;
            ClearStage();
            Stage stage = Stage.Begin();
            foreach (PlayerCharacterMasterController player in PlayerCharacterMasterController.instances)
            {
                CharacterBody body = player.master.SpawnBody(stage.spawnPosition, Quaternion.identity);
                if (body) SetBodyStateToPreferredInitialState(body);
            }
        }

        // The stage's bodies go with it, and the masters of all but the players.
        private static void ClearStage()
        {
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList.ToArray())
            {
                if (body.master && !body.master.playerCharacterMasterController) DestroyImmediate(body.master.gameObject);
                DestroyImmediate(body.gameObject);
            }
        }

        // The "Body" machine starts (at its Start, once the body's stats are set) in the body's
        // preferred initial state, when it has one.
        private static void SetBodyStateToPreferredInitialState(CharacterBody body)
        {
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
            if (machine && body.preferredInitialStateType.stateType != null) machine.initialStateType = body.preferredInitialStateType;
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        private void FixedUpdate()
        {
            fixedTime += Time.fixedDeltaTime;
        }

        // The run ends, once, with this ending; the clients' game-over event carries its report.
        public void BeginGameOver(GameEndingDef gameEndingDef)
        {
            if (isGameOverServer) return;
            isGameOverServer = true;
            RunReport report = new RunReport { gameEnding = gameEndingDef };
            report.ruleBook.difficulty = selectedDifficulty;
            onClientGameOverGlobal?.Invoke(this, report);
        }
    }
}
