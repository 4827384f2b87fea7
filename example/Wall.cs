// The stage's walls: the stand-in stage is a flat ground, where the game's stages have walls.
using RoR2;
using UnityEngine;

public static partial class Host
{
    // A solid wall of the stage (the world layer), 40 m wide and 20 m tall, standing on the
    // ground across the player's aim, its face the given metres ahead of him. It goes with the stage.
    [ConCommand(commandName = "wall", helpText = "wall <metres ahead>")]
    static void Wall(ConCommandArgs args)
    {
        Vector3 aim = player.inputBank.aimDirection;
        Vector3 ahead = new Vector3(aim.x, 0f, aim.z).normalized;
        GameObject wall = new GameObject("Wall");
        wall.layer = LayerIndex.world.intVal;
        wall.transform.SetParent(Stage.instance.transform, false);
        BoxCollider box = wall.AddComponent<BoxCollider>();
        box.size = new Vector3(40f, 20f, 1f);
        Vector3 ground = new Vector3(player.footPosition.x, 0f, player.footPosition.z);
        wall.transform.SetPositionAndRotation(ground + ahead * (args.GetArgFloat(0) + 0.5f) + Vector3.up * 10f, Quaternion.LookRotation(ahead));
        Debug.Log($"Wall 40 m wide, 20 m tall, {args.GetArgFloat(0)} m ahead");
    }
}
